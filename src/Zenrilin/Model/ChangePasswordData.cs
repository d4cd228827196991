namespace Zenrilin.Model
{
	/// <summary>
	/// The body of a password change.
	/// </summary>
	public class ChangePasswordData
	{
		public string passwd;
		public string newPasswd;
	}
}
