using System;
using Xunit;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.Tests
{
    public class Pin : IJSONSerializable
    {
        public string Label;
        public double Lat;
        public int Count;
        public IJSONSerializable Child;

        public string JSONName { get { return "TestPin"; } }

        public JSONObject ToJSON()
        {
            var json = new JSONObject();
            json["label"] = Label;
            json["lat"] = Lat;
            json["count"] = Count;
            json["tags"] = new JSONArray { "a", "b\"q" };
            if (Child != null)
                json["child"] = Child;
            return json;
        }

        public void FromJSON(JSONObject source)
        {
            Label = source.Get("label", string.Empty);
            Lat = source.Get("lat", 0d);
            Count = source.Get("count", -1);
            Assert.Equal(new object[] { "a", "b\"q" }, ((JSONArray)source["tags"]).ToArray());
        }
    }


    public class ReservedNamePin : IJSONSerializable
    {
        public string JSONName { get { return "ReservedNamePin"; } }
        public JSONObject ToJSON() { var j = new JSONObject(); j["__x"] = 1; return j; }
        public void FromJSON(JSONObject source) { }
    }

    public class JsonTests
    {
        [Fact]
        public void SerializableObjectsRoundTripThroughTheFormatter()
        {
            var pin = new Pin { Label = "Quay \u00e9", Lat = 51.25, Count = 3 };
            string text = JSONFormatter.Serialize(pin);
            Assert.Contains("\"__n\":\"TestPin\"", text);

            var back = JSONFormatter.Deserialize<Pin>(text);
            Assert.Equal("Quay \u00e9", back.Label);
            Assert.Equal(51.25, back.Lat);
            Assert.Equal(3, back.Count);

            var nested = new JSONObject(new JsonDocument(JSONFormatter.Serialize(new Pin { Label = "outer", Child = pin })));
            Assert.Equal("TestPin", ((JSONObject)nested["child"]).Get("__n", ""));

            var list = new JSONObject();
            list["pins"] = new JSONArray { pin };
            var inArray = new JSONObject(new JsonDocument(JSONFormatter.Serialize(list)));
            Assert.Equal("Quay \u00e9", JSONFormatter.Deserialize<Pin>(((JSONArray)inArray["pins"])[0].ToString()).Label);
        }

        [Fact]
        public void FormatterRejectsReservedNamesCyclesAndUnknownTypes()
        {
            Assert.Throws<InvalidJSONNameException>(() => JSONFormatter.Serialize(new ReservedNamePin()));

            var loop = new Pin { Label = "loop" };
            loop.Child = loop;
            Assert.Throws<CircularReferenceException>(() => JSONFormatter.Serialize(loop));

            Assert.Throws<UnknownJSONTypeException>(() => JSONFormatter.Deserialize<Pin>("{\"__n\":\"NoSuchType\"}"));
            Assert.Throws<FormatException>(() => new JsonDocument("{\"a\":}"));
        }
    }
}
