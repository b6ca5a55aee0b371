namespace MelsaRia.Interfaces.Entities
{
    /// <summary>
    /// The product an enterprise licence file enables.
    /// </summary>
    public enum EnterpriseLicenseProduct
    {
        X9Lib,
        BeltaliaLib
    }
}
