// Stand-in for the Link SDK's product record (billing library): a product the store answers with.
public class ProductInfo
{
    public string productId;
    public string price;
}
