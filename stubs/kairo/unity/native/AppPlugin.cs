// Stand-in for the device's native plug-in: the mailer is not opened; the mail is written to the log.
namespace kairo.unity.native
{
	public static class AppPlugin
	{
		public static void LaunchMailer(string subject, string content)
		{
			kairo.unity.util.Log.Info("[mail] " + subject + "\n" + content);
		}
	}
}
