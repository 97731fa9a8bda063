// Stand-in for the Kongregate SDK (the Services of KongregateAPI): the user is always a guest.
namespace Kongregate
{
	public class KongServices
	{
		public bool IsGuest()
		{
			return true;
		}

		public long GetUserId()
		{
			return 0;
		}

		public string GetUsername()
		{
			return "Guest";
		}

		public string GetGameAuthToken()
		{
			return string.Empty;
		}
	}
}
