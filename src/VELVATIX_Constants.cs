/// <summary>
/// The maker's addresses: the store page for a forced update, the website and the three social pages.
/// </summary>
public class VELVATIX_Constants
{
	public const string VELVATIX_API_ADDRESS = "http://games.example/app/store.php";
	public const string VELVATIX_WEB_ADDRESS = "http://games.example/";
	public const string VELVATIX_TWITTER_ADDRESS = "http://games.example/twitter";
	public const string VELVATIX_FACEBOOK_ADDRESS = "http://games.example/facebook";
	public const string VELVATIX_GOOGLEPLUS_ADDRESS = "http://games.example/googleplus";
}
