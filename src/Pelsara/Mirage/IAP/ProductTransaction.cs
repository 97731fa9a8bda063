/*
 * Plain record of a purchase result: product, success flag, error message.
 */
namespace Pelsara.Mirage.IAP
{
    public class ProductTransaction
    {
        public IProduct product;

        public bool success;

        public string errorMessage;
    }
}
