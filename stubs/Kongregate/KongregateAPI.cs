// Stand-in for the Kongregate SDK (KongregateAPI): ready at once, signed in as a guest; its services only log.
using Kongregate;

public class KongregateAPI : KongAPI
{
	private static readonly KongregateAPI instance = new KongregateAPI();

	private readonly KongServices services = new KongServices();
	private readonly KongAnalytics analytics = new KongAnalytics();
	private readonly KongMobile mobile = new KongMobile();

	public static KongregateAPI GetAPI()
	{
		return instance;
	}

	public bool IsReady()
	{
		return true;
	}

	public KongServices Services
	{
		get { return services; }
	}

	public KongAnalytics Analytics
	{
		get { return analytics; }
	}

	public KongMobile Mobile
	{
		get { return mobile; }
	}
}
