using UnityEngine;
using System.Net.Http;

/// <summary>
/// The maker's game tools: the advert networks, the connection check and the stars won on each level.
/// </summary>
public class VELVATIX_GameToolsLib
{
	// Advert networks in priority order; processJSON replaces them with the service's list.
	public int[] adprior = new int[] { 1, 2, 3 };

	public void loadAdverts()
	{
		AdvertService.Load(adprior);
	}

	public void showAdvert()
	{
		AdvertService.Show(adprior);
	}

	/// <summary>
	/// True only when the website answers within two seconds.
	/// </summary>
	public bool CheckForInternetConnection()
	{
		try
		{
			using (HttpClient client = new HttpClient())
			{
				client.Timeout = System.TimeSpan.FromSeconds(2);
				client.GetAsync(VELVATIX_Constants.VELVATIX_WEB_ADDRESS).Wait();
				return true;
			}
		}
		catch (System.Exception)
		{
			return false;
		}
	}

	// Stored under the key that menuShowLevelSelect reads.
	public void setLevelStars(int level, int stars)
	{
		PlayerPrefs.SetInt("level_" + level, stars);
	}
}
