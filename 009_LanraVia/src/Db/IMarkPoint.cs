/*
 * Describes one point of a mark: sequence position, own and parent ids, latitude, longitude,
 * altitude, depth, course, speed, running totals and a timestamp. IMarkPointEx adds a
 * back-reference to the owning IMarkWithPointsEx.
 */
using LanraVia.Geo;
using System;

namespace LanraVia.Db
{
    public interface IMarkPoint
    {
         int Pos { get; set; }
         int Id { get; set; }
         int IdParent { get; set; }
         double Lat { get; set; }
         double Lon { get; set; }
         double Alt { get; set; }
         double Depth { get; set; }
         double Course { get; set; }
         double Speed { get; set; }
         double TotalMeters { get; set; }
         double TotalSeconds { get; set; }
         DateTime Datetime { get; set; }
         /// <summary>
         /// Coordinate exposes the position as one value, alongside the separate Lat and Lon
         /// properties.
         /// </summary>
         Coordinate Coordinate { get; set; }
    }

    public interface IMarkPointEx
    {
        IMarkWithPointsEx Parent { get; set; }
    }



}
