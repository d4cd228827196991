/*
 * Login response model holding the member number, session id, status, user type, guest id and a
 * list of servers.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class NaverPlayer
	{
		public string memberNo;
		public string xiaomiSessionId;
	}
	
	public class LoginResult
	{
        public string memberNum;
		public string sid;
		public UserStatus status;
		public UserType userType;
		public string guestId;
		public List<ServerInformation> serverList;
	}	
}
