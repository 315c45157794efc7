using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanraVia.Xml.Garmin
{
    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum BuildType_t
    {
        Internal,

        Alpha,

        Beta,

        Release,
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum CoursePointType_t
    {
        Generic,

        Summit,

        Valley,

        Water,

        Food,

        Danger,

        Left,

        Right,

        Straight,

        [XmlEnum("First Aid")]
        FirstAid,

        [XmlEnum("4th Category")]
        Item4thCategory,

        [XmlEnum("3rd Category")]
        Item3rdCategory,

        [XmlEnum("2nd Category")]
        Item2ndCategory,

        [XmlEnum("1st Category")]
        Item1stCategory,

        [XmlEnum("Hors Category")]
        HorsCategory,

        Sprint,
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum Intensity_t
    {
        Active,

        Resting,
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum SensorState_t
    {
        Present,

        Absent,
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum SpeedType_t
    {
        Pace,

        Speed,
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum Sport_t
    {
        Running,

        Biking,

        Other,
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum TrainingType_t
    {
        Workout,

        Course,
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType(Namespace = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"), Serializable]
    public enum TriggerMethod_t
    {
        Manual,

        Distance,

        Location,

        Time,

        HeartRate,
    }
}
