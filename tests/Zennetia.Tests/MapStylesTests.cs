using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;
using Zennetia.SyraLor;

namespace Zennetia.Tests
{
    public class MapStylesTests
    {
        private static MapStyle Compile(string source, out ArrayList errors)
        {
            return MapStyle.Create(new MemoryStream(Encoding.UTF8.GetBytes(source)), out errors, false);
        }

        [Fact]
        public void SmallStyleCompilesToBytecode()
        {
            const string source =
                "property name = \"city\"\n" +
                "property version = \"2\"\n" +
                "parameter %night_mode = 0\n" +
                "begin map\n" +
                "  declare $road\n" +
                "  clear #F0F0E8\n" +
                "  $road = pen solid 2.5 #808080\n" +
                "  polygons water, oceans : brush #A0C8F0\n" +
                "  streets super, major, ^tunnel : $road ; label font \"Arial\" 9 -bold #000000 on_line\n" +
                "  if (%night_mode == 1)\n" +
                "    points any : dot round 3 (255, 255, 255)\n" +
                "  else\n" +
                "    points small_villages, towns : dot square 2 #000000\n" +
                "  end if\n" +
                "end map\n";
            ArrayList errors;
            MapStyle style = Compile(source, out errors);

            Assert.Null(errors);
            Assert.NotNull(style);
            Assert.Equal("city_2", style.Id);
            Assert.True(style.HasParameter("night_mode"));
            Assert.Equal(1, style.VariableCount);
            // Header: symbol, constant and object counts, data size, string size, last line; then the data.
            Assert.True(style.Bytecode.Length > 24);
            Assert.Equal(BitConverter.ToInt32(style.Bytecode, 12), style.Bytecode.Length - 24 - BitConverter.ToInt32(style.Bytecode, 16));
        }

        [Fact]
        public void TemplateDefinesAreExpandedAndErrorsNameTheLine()
        {
            ArrayList errors;
            MapStyle style = Compile("#define $(water)\n#A0C8F0\n#end\nbegin map\n  polygons water : brush $(water)\nend map", out errors);
            Assert.NotNull(style);
            Assert.Equal("#A0C8F0", style.GetTemplateVariable("water"));

            Assert.Null(Compile("begin map\n  streets super : pen solid 2\nend map\n", out errors));
            Assert.Equal("-- line 2 col 30: invalid Color", errors[0]);

            Assert.Null(Compile("begin map\n  $x = pen solid 1 #000000\nend map\n", out errors));
            Assert.Contains("Variable $x is not declared", (string)errors[0]);
        }

        [Fact]
        public void AStyleSavedToBinaryLoadsBackAndClones()
        {
            ArrayList errors;
            MapStyle style = Compile("parameter %night_mode = 0\nbegin map\n  clear #F0F0E8\nend map\n", out errors);
            var saved = new MemoryStream();
            style.SaveToBinary(saved);
            MapStyle loaded = MapStyle.CreateFromBinary(new MemoryStream(saved.ToArray()));
            Assert.Equal(style.Bytecode, loaded.Bytecode);
            MapStyle clone = loaded.Clone();
            Assert.Equal(style.Bytecode, clone.Bytecode);
            Assert.True(clone.HasParameter("night_mode"));
        }

        [Fact]
        public void OverlayLayersAreOrderedWithinEachStyleAlone()
        {
            ArrayList errors;
            Assert.NotNull(Compile("overlay layer source 1 target 2 alpha 255\nbegin map\nend map\n", out errors));
            Assert.NotNull(Compile("overlay layer prelabelling source 1 target 2 alpha 255\nbegin map\nend map\n", out errors));
            Assert.Null(Compile("overlay layer source 1 target 2 alpha 255\noverlay layer prelabelling source 1 target 2 alpha 255\nbegin map\nend map\n", out errors));
        }

        [Fact]
        public void TheEmptyTransparentStyleHoldsOnlyTheProgramFrame()
        {
            // 24 header bytes, initDone and end (4 bytes each), and the 4-byte empty string block.
            Assert.Equal(36, MapStyle.TransparentStyle.Bytecode.Length);
        }
    }
}
