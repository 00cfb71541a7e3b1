/*
 * Wraps a ProductInfo for binding, passing its price and text fields straight through and deriving
 * a savings fraction from the pre-savings and clean prices.
 */
#nullable disable
using DevExpress.Mvvm;

internal sealed class SavingsViewModel : ViewModelBase
{
    private readonly ProductInfo _productPrice;

    public SavingsViewModel(ProductInfo productPrice)
    {
        _productPrice = productPrice;
    }

    public ProductInfo Model => _productPrice;
    
    /// <summary>
    /// This is a fraction, not a percentage: PriceWithoutSavings 200 and CleanPrice 150 give (200 -
    /// 150) / 200 = 0.25. It is null when there is no pre-savings price.
    /// </summary>
    public double? SavePercent =>
        _productPrice.PriceWithoutSavings is { } savings 
            ? (savings - _productPrice.CleanPrice) / savings 
            : null;
    
    /// <summary>
    /// True exactly when SavePercent has a value.
    /// </summary>
    public bool HasSavePercent => _productPrice.PriceWithoutSavings is not null;

    public double? PriceWithoutSavings => _productPrice.PriceWithoutSavings;

    public string SavingText => _productPrice.SavingText;

    public string ProductPublicTitle => _productPrice.ProductPublicTitle;

    public string PromoDescription => _productPrice.PromoDescription;

    public string PublicTitle => _productPrice.PublicTitle;

    public string PicPath => _productPrice.PicPath;

    public double FinalPrice => _productPrice.FinalPrice;

    public double CleanPrice => _productPrice.CleanPrice;
}
