// Stand-in for the legacy GeoIP country lookup class that PreventFakeEmails uses (no NuGet
// package serves it): it hands each lookup on to Debian's libGeoIP (package libgeoip1) over a
// legacy GeoIP country database such as the GeoIP.dat of Debian's geoip-database.
using System;
using System.Runtime.InteropServices;

public class CountryLookup
{
	private IntPtr geoIP;

	public CountryLookup(string fileName)
	{
		this.geoIP = GeoIP_open(fileName, 0);
		if(this.geoIP == IntPtr.Zero)
		{
			throw new System.IO.FileNotFoundException("Can't open the GeoIP database " + fileName, fileName);
		}
	}

	/// <summary>The country's name, or empty text where the database doesn't know the address.</summary>
	public string lookupCountryName(string ip)
	{
		return Marshal.PtrToStringAnsi(GeoIP_country_name_by_addr(this.geoIP, ip)) ?? "";
	}

	/// <summary>The country's two-letter code, or empty text where the database doesn't know the address.</summary>
	public string lookupCountryCode(string ip)
	{
		return Marshal.PtrToStringAnsi(GeoIP_country_code_by_addr(this.geoIP, ip)) ?? "";
	}

	public void Dispose()
	{
		if(this.geoIP != IntPtr.Zero)
		{
			GeoIP_delete(this.geoIP);
			this.geoIP = IntPtr.Zero;
		}
	}

	// GeoIP_open's flags: 0 is GEOIP_STANDARD, reading the file as it is needed. The returned
	// names and codes are the library's own constant strings, so they are read, never freed.
	[DllImport("libGeoIP.so.1")]
	private static extern IntPtr GeoIP_open(string filename, int flags);

	[DllImport("libGeoIP.so.1")]
	private static extern IntPtr GeoIP_country_name_by_addr(IntPtr gi, string addr);

	[DllImport("libGeoIP.so.1")]
	private static extern IntPtr GeoIP_country_code_by_addr(IntPtr gi, string addr);

	[DllImport("libGeoIP.so.1")]
	private static extern void GeoIP_delete(IntPtr gi);
}
