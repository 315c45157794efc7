/*
 * Mirrors the native gbmap_t mapper. It holds a width and height and Windows GDI handles for an
 * off-screen device context and bitmap, together with a pointer to the bitmap's bits. It also
 * holds pointers to labels, arrows, two masks, VM objects, an allocator and render parameters,
 * along with an engine number, perspective lines, clip border pixels, and flags for use and
 * tiling. Field order has to follow the native struct, because the attribute pairs this type with
 * that header.
 */
using System;
using System.Drawing.Imaging;
using static Zennetia.SyraLor.GBMarshalHelper;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Indexes;

namespace Zennetia.SyraLor.Mapping
{
    [MakeNativeStruct("mapper_gen.h", "gbmap_t")]
    internal struct NativeMapper
    {
        public int width;
        public int height;
        [CustomNativeType("HDC")]
        public IntPtr offdc;
        [CustomNativeType("HBITMAP")]
        public IntPtr bmp;
        [CustomNativeType("void*")]
        public IntPtr offbits;
        [CustomNativeType("MapFeature*")]
        public IntPtr labels;
        [CustomNativeType("map_arrow_t*")]
        public IntPtr arrows;
        [CustomNativeType("Mask*")]
        public IntPtr mask;
        [CustomNativeType("Mask*")]
        public IntPtr overlay;
        [CustomNativeType("VMInterface*")]
        public IntPtr vmInt;
        [CustomNativeType("MdlVm*")]
        public IntPtr m_vm;
        [CustomNativeType("HGDIOBJ")]
        public IntPtr old;
        public int engine;
        [CustomNativeType("Allocator*")]
        public IntPtr allocator;
        [CustomNativeType("RenderParams*")]
        public IntPtr renderParameters;
        public int perspectiveLines;
        [CustomNativeType("bool")]
        public bool isUsed;
        public int clipBorderPixels;
        [CustomNativeType("bool")]
        public bool isTileMapper;
        /// <summary>
        /// Points to another gbmap_t, so auxiliary mappers chain on from this one as a linked list.
        /// </summary>
        [CustomNativeType("gbmap_t*")]
        public IntPtr m_NextAuxiliaryMapper;
    }
}
