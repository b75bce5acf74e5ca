/// <summary>
/// Holds fixed build metadata as compile-time constants: version and bundle numbers, the build
/// plan, project and job names, the target platform, the app name and a split-APK flag. Because
/// they are const, any code that reads them gets the values baked in when it is compiled.
/// </summary>
public class Bamboo
{
	public const string BAMBOO_VERSION = "46";
	public const string BUILD_DATE = "2014-07-23T16:21:36.700+01:00";
	public const string BAMBOO_PLAN = "ELRENIA Web";
	public const string PLAN = "ELRENIA Web";
	public const string PROJECT = "ELRENIA";
	public const string JOB = "Build";
	public const string PROJECT_CODE = "ELRENIA";
	public const string BUILD_ID = "Internal";
	public const string TITLE = "Web";
	public const string PLATFORM = "Web";
	public const string OS_VERSION = "";
	public const string VERSION = "";
	public const string BUNDLE_VERSION = "46";
	public const string DEVICE_CAPS = "";
	public const string BUNDLE_ID = "";
	public const string CERTIFICATE = "";
	public const string APP_NAME = "Turtles";
	public const bool SPLIT_APK = false;
	
}
