/*
 * Describes the stored record behind a mark: ids, text fields, visibility, deleted and selected
 * flags, rating, layer, timestamps, links and a cloning accessor.
 */
using LanraVia.Geo;
using System;

namespace LanraVia.Db
{
    public interface IMark
    {
         int Id { get; set; }
         int IdCat { get; set; }
         string Name { get; set; }
         string Info { get; set; }
         string Source { get; set; }
        string Summary { get; set; }

        bool Visible { get; set; }
        bool Deleted { get; set; }
        bool Selected { get; set; }

         int Flags { get; set; }
         int Rating { get; set; }
         int Layer { get; set; }
         /// <summary>
         /// DatetimeLocal has only a getter, unlike Modified and Created, so it cannot be assigned
         /// through this interface.
         /// </summary>
         DateTime DatetimeLocal { get;  }
         DateTime Modified { get; set; }
         DateTime Created { get; set; }

         Links Links { get; set; }

         IMark Clone { get; }
    }




}
