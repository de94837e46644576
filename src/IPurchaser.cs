/// <summary>
/// Buys a store product by id, or a number of coins.
/// </summary>
public interface IPurchaser
{
    void BuyProduct(string productId);

    void BuyCoins(int count);
}
