/*
 * Wraps a raw pointer to a native mapper structure and composites layered pixel buffers.
 * NativeMapperHandle reads and writes fields of that structure through the pointer. Release hands
 * the pointer to NativeBindings and then zeroes it, after which IsDisposed is true. LayeredImage
 * treats layer 0 as its own pixel buffer and layers 1 to n as auxiliaryLayers[layer - 1]. Its
 * merges draw one layer onto another with a given opacity, clear the source and track which
 * auxiliary layers hold content through IsUsed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Mapping;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Diagnostics;

namespace Support {
    using Rectangle = System.Drawing.Rectangle;


	/// <summary>
	/// Raw pointer view of a native mapper; a zero pointer means disposed.
	/// </summary>
	internal class NativeMapperHandle {
		protected unsafe NativeMapper* mapperPointer;

		public unsafe NativeMapperHandle() : this(IntPtr.Zero) { }

		public unsafe NativeMapperHandle(IntPtr handle) {
			mapperPointer = (NativeMapper*)handle;
		}

		public unsafe IntPtr Handle { get { return (IntPtr)(void*)mapperPointer; } }

		/// <summary>
		/// Reads as false once disposed, and writes are then silently dropped.
		/// </summary>
		public unsafe bool IsTileMapper {
			get {
				return !IsDisposed
					&& (*mapperPointer).isTileMapper;
			}
			set {
				if (!IsDisposed)
					(*mapperPointer).isTileMapper = value;
			}
		}

		/// <summary>
		/// Reads as 0 once disposed, and writes are then ignored.
		/// </summary>
		public unsafe int ClipBorderPixels {
			get {
				if (!IsDisposed)
					return (*mapperPointer).clipBorderPixels;

				return 0;
			}
			set {
				if (!IsDisposed)
					(*mapperPointer).clipBorderPixels = value;
			}
		}

		/// <summary>
		/// The pointer is zeroed after the native call, so a second Release does nothing.
		/// </summary>
		public unsafe void Release(bool flag) {
			if (!IsDisposed) {
				NativeBindings.SetFlag((IntPtr)(void *) mapperPointer, flag);
				mapperPointer = (NativeMapper*)IntPtr.Zero;
			}
		}

		/// <summary>
		/// Assumes 4 bytes per pixel, so a width of 100 gives a stride of 400. Like the next three
		/// properties, this has no disposed check and needs a live pointer.
		/// </summary>
		public unsafe int Stride { get { return (*mapperPointer).width * 4; } }

		public unsafe IntPtr PixelData { get { return (*mapperPointer).offbits; } }

		public unsafe IntPtr Mask { get { return (*mapperPointer).mask; } }

		public unsafe IntPtr Overlay { get { return (*mapperPointer).overlay; } }

		/// <summary>
		/// Asks the native binding rather than reading a structure field.
		/// </summary>
		public unsafe int Depth { get { return NativeBindings.GetHandleCount((IntPtr)(void*)mapperPointer); } }

		public unsafe bool IsDisposed {
			get {
				return (IntPtr)(void*)mapperPointer == IntPtr.Zero;
			}
		}
	}

/// <summary>
/// Holds the base image buffer, the auxiliary layer buffers and the render commands that merge
/// them.
/// </summary>
internal class LayeredImage {
		private static readonly ILogger log = Log.WithCategory("map");
		private Size size;
		private int stride;
		private PixelFormat pixelFormat;
		private IntPtr pixelData;
		private MapperStateWrapper[] auxiliaryLayers;
		private List<RenderCommand> commands;

		public LayeredImage(Size size, int stride, PixelFormat pixelFormat, MapperStateWrapper[] auxiliaryLayers, List<RenderCommand> commands, IntPtr pixelData) {
			this.size = size;
			this.stride = stride;
			this.pixelFormat = pixelFormat;
			this.auxiliaryLayers = auxiliaryLayers;
			this.commands = commands;
			this.pixelData = pixelData;
		}

		/// <summary>
		/// Runs matching commands in list order and compares modes by equality rather than as
		/// flags.
		/// </summary>
		public void ApplyOverlaysForMode(RenderMode mode) {
			foreach (var command in commands) {
				if (command.Mode == mode)
					ApplyOverlay
						(command.Source, command.Target, command.Alpha);
			}
		}

		/// <summary>
		/// Layer numbers for auxiliaryLayers are 1-based, so the loop ends at Length inclusive. For
		/// layer 0 with three auxiliary layers, it merges layers 1, 2 and 3 onto 0 in that order at
		/// full opacity.
		/// </summary>
		public void ApplyOverlaysFrom(int layer)
		{
			for (var index = layer + 1; index <= auxiliaryLayers.Length; index++)
			{
				ApplyOverlay(index, layer, 255);
			}
		}

		/// <summary>
		/// Builds a new Bitmap from the layer's buffer on each call; the caller disposes it.
		/// </summary>
		private Bitmap GetLayerBitmap(int layer) {
			Bitmap result;
			if (layer == 0) {
				result = BitmapFactory.CreateBitmap(size.Width, size.Height, stride, pixelFormat, pixelData);
			}
			else
			{
				// Layers from 1 to Length map to auxiliaryLayers[layer - 1].
				if (layer > auxiliaryLayers.Length)
					throw new InvalidAuxiliaryLayerException("Invalid auxiliary layer");
				result = BitmapFactory.CreateBitmap(
						size.Width,
						size.Height,
						auxiliaryLayers[layer - 1].Stride,
						pixelFormat,
						auxiliaryLayers[layer - 1].PixelData);
			}
			return result;
		}

		private void ApplyOverlay(int source, int target, int alpha)
		{
			// A source auxiliary layer with no content is skipped, so merging empty layers costs
			// no drawing.
			if (source > 0 && !auxiliaryLayers[source - 1].IsUsed)
			{
				log.Trace(string.Format("Skipping ApplyOverlay {0}:{1}", source, target));
				return;
			}
			var bitmap = GetLayerBitmap(source);
			var bitmap2 = GetLayerBitmap(target);
			var rectangle = new Rectangle(0, 0, size.Width, size.Height);
			// When source and target are the same buffer, a copy is drawn from, because the target
			// is cleared before drawing.
			if (source == target)
			{
				var original = bitmap;
				bitmap = BitmapFactory.CreateBitmap(bitmap);
				original.Dispose();
			}
			// Matrix33 scales the alpha channel; an alpha of 128 gives about 0.502 opacity.
			var colorMatrix = new ColorMatrix
			{
				Matrix33 = alpha / 255f
			};
			using (var imageAttributes = new ImageAttributes())
			{
				imageAttributes.SetColorMatrix(colorMatrix);
				using (Graphics graphics = Graphics.FromImage(bitmap2))
				{
					if (source == target)
					{
						graphics.Clear(Color.Transparent);
					}
					graphics.DrawImage(bitmap, rectangle, 0, 0, size.Width, size.Height, GraphicsUnit.Pixel, imageAttributes);
				}
			}
			// Clearing the source after drawing moves its content rather than copying it.
			if (source != target)
			{
				using (Graphics graphics2 = Graphics.FromImage(bitmap))
				{
					graphics2.Clear(Color.Transparent);
				}
			}
			// The flags record that content now lives in the target and no longer in the source.
			if (source > 0)
			{
				auxiliaryLayers[source - 1].IsUsed = false;
			}
			if (target > 0)
			{
				auxiliaryLayers[target - 1].IsUsed = true;
			}
			log.Trace(string.Format("ApplyOverlay {0}:{1}", source, target));
			bitmap.Dispose();
			bitmap2.Dispose();
		}
	}
}
