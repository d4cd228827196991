/*
 * Request bodies for account join, login and account switch. Every field is a string and the
 * classes hold no logic.
 */
namespace Zenrilin.Model
{
	public class JoinForm
	{
		public string id;
		public string password;
		public string deviceId;
	}
	
	public class LoginForm
	{
		public string memberNum;
		public string loginType;
		public string checkSum;
		public string deviceId;
		public string otp;
        public string id;
        public string password;
        public string cl;
	}
	
	public class SwitchForm
	{
		public string naverMemberNum;
		public string deviceId;
	}
}
