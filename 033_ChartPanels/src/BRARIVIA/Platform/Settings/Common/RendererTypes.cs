namespace BRARIVIA.Platform.Settings.Common
{
    /// <summary>
    /// Тип рендеринга
    /// </summary>
    public enum RendererTypes
    {

        /// <summary>
        /// OpenGLSkia
        /// </summary>
        OpenGLSkia,

        /// <summary>
        /// DirectX
        /// </summary>
        Direct2D,

        /// <summary>
        /// GDIPlus
        /// </summary>
        GDI
    }
}
