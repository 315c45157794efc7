using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Mapping
{
    /// <summary>
    /// All of the stages in rendering, used for optimisation purposes.
    /// </summary>
    [MakeNativeEnum("renderingStage.h", "RenderingStage", "Render")]
    public enum RenderingStage
    {
        /// <summary>
        /// Unknown rendering stage.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Rendering polygons.
        /// </summary>
        Polygons,
        /// <summary>
        /// Rendering streets.
        /// </summary>
        Streets,
        /// <summary>
        /// Rendering lines.
        /// </summary>
        Lines,
        /// <summary>
        /// Rendering points.
        /// </summary>
        Points,
        /// <summary>
        /// Rendering a custom polygon.
        /// </summary>
        CustomPolygons,
        /// <summary>
        /// Rendering a custom point.
        /// </summary>
        CustomPoints,
        /// <summary>
        /// Rendering a custom line.
        /// </summary>
        CustomLines,
        /// <summary>
        /// Work done in pass before labelling.
        /// </summary>
        Prelabelling,
        /// <summary>
        /// Rendering labels.
        /// </summary>
        Labels,
        /// <summary>
        /// Work done in pass after labelling.
        /// </summary>
        Postlabelling,
        /// <summary>
        /// Rendering auxiliary layers.
        /// </summary>
        AuxiliaryLayers,
        /// <summary>
        /// Merging all overlays.
        /// </summary>
        FlattenOverlays
    }
}
