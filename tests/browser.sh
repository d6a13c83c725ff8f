#!/bin/sh
# The browser that tests/run.sh names in BROWSER: writes the address it is given to browser.txt
# in its working folder.
echo "$1" > browser.txt
