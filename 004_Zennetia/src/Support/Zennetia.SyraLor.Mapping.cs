/*
 * Declares a callback signature that receives a source, a target, an alpha value and a mode, all
 * passed as plain integers.
 */
namespace Support {
    internal delegate void BlendHandler(int source, int target, int alpha, int mode);
}
