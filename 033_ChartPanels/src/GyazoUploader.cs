/*
 * Uploads a JPEG with a comment and the program name through GyazoExtensions.PostImage on a
 * thread-pool task. The task resolves to the upload's result, or to null when the upload fails.
 */
using Utils.Common;
using Utils.Common.Logging;

internal sealed class GyazoUploader : IAsyncTextService
{
    private readonly IProductInfo _productInfo;

    public GyazoUploader(IProductInfo productInfo)
    {
        if (productInfo == null)
            throw new ArgumentNullException(nameof(productInfo));

        _productInfo = productInfo;
    }

    public Task<string?> SendAsync(string comment, byte[] jpegData)
    {
        return Task.Run<string?>(() =>
        {
            // These checks run inside the task and before the try, so a null argument faults the
            // returned task instead of being logged and turned into null.
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));
            if (jpegData == null)
                throw new ArgumentNullException(nameof(jpegData));

            try
            {
                return GyazoExtensions.PostImage(comment, _productInfo.ProgramName, jpegData);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "Error take and upload screenshot", ex, true);
                return null;
            }
        });
    }
}
