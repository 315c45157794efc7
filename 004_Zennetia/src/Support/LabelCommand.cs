/*
 * Describes a text label's size, style and colors, and turns it into a comma-separated text dump
 * or a createLabel instruction whose single flags word packs the anchor and the style booleans.
 */
using Zennetia.SyraLor;
using System.Text;

namespace Support
{
	internal class LabelCommand : CamElement
	{
		public int Id;
		
		public float Spacing = 5f;
		
		public float MaxWidth = 100f;
		
		public float MaxHeight = 50f;
		
		public float Rotation;
		
		public bool IsBold;
		
		public bool IsItalic;
		
		public bool IsUnderlined;
		
		public bool IsRotated;
		
		public int Layer;
		
		public Category2 Anchor;
		
		public bool IsOutlined;
		
		public bool IsShadowed;
		
		public bool IsWrapped;
		
		public int TextColor;
		
		public int BackgroundColor;
		
		public int Priority = 1;
		
		public bool Visible = true;
		
		public LabelCommand()
		{
			
		}
		
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("LABEL:");
			// Each field is followed by a comma, including the last one, and IsShadowed is not
			// part of the dump.
			foreach (object value in new object[]{Id, Spacing, MaxWidth, MaxHeight, Rotation, IsBold, IsItalic, IsUnderlined, IsRotated, Layer, Anchor, IsOutlined, IsWrapped, Visible, TextColor, BackgroundColor, Priority})
			{
				builder.Append(value);
				builder.Append(",");
			}
			return builder.ToString();
		}
		
		public override CamStatement ToInstruction()
		{
			int flags = 0;
			// The anchor sets bit 4, 8 or 16; None or any other value leaves these bits clear.
			switch (Anchor) {
				case Category2.Start: {
					flags = flags | 4;
					break;
				}
				case Category2.Middle: {
					flags = flags | 8;
					break;
				}
				case Category2.End: {
					flags = flags | 16;
					break;
				}
				case Category2.None:
				default: {
					break;
				}
			}
			// The style booleans take bits 32 through 4096. For example, a bold, visible label
			// anchored at Middle gives 8 | 32 | 2048 = 2088.
			flags = flags | (IsBold ? 32 : 0);
			flags = flags | (IsItalic ? 64 : 0);
			flags = flags | (IsOutlined ? 128 : 0);
			flags = flags | (IsShadowed ? 256 : 0);
			flags = flags | (IsUnderlined ? 512 : 0);
			flags = flags | (IsRotated ? 1024 : 0);
			flags = flags | (Visible ? 2048 : 0);
			flags = flags | (IsWrapped ? 4096 : 0);
			// Float fields travel as their raw bit patterns through FloatToIntBits. The argument
			// order differs from the order of the text dump.
			return new ArgumentInstruction(Zennetia.SyraLor.Compiler.Assembler.OpCodes.createLabel, new int[]{Id, CamElement.FloatToIntBits(Spacing), CamElement.FloatToIntBits(MaxWidth), CamElement.FloatToIntBits(MaxHeight), flags, Layer, CamElement.FloatToIntBits(Rotation), TextColor, BackgroundColor, Priority});
		}
	}
}
