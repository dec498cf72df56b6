// Stand-in for the advert service, which is not rebuilt: it writes to standard output which networks,
// in priority order, it was asked to load or show.
public static class AdvertService
{
	public static void Load(int[] networks) { System.Console.WriteLine("Adverts: load " + string.Join(",", networks)); }
	public static void Show(int[] networks) { System.Console.WriteLine("Adverts: show " + string.Join(",", networks)); }
}
