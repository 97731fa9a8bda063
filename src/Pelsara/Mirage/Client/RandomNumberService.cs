/*
 * Declares a service class with no members.
 */
namespace Pelsara.Mirage.Client
{
	public class RandomNumberService
	{
	}
}
