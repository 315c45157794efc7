/*
 * Holds the catalogue of Garmin waypoint symbols and the rule for deciding whether a mark-style
 * symbol name refers to one of them. Each entry pairs a numeric code with a space-padded display
 * name and up to three further strings. The set is offered for waypoints and route waypoints.
 * MatchWithSymbol first defers to the base SymbolSet test. It then lets an exact alternate-name
 * hit anywhere in Symbols claim the name for that entry alone. Otherwise it falls back to a
 * substring test through ContainsCaseInvariant, after stripping the g16 prefixes and the .png
 * suffix from the name.
 */
using System;
using System.Collections.Generic;

namespace LanraVia.Db.Style
{
  /// <summary>
  /// Concrete SymbolSet for the Garmin catalogue. It overrides the identifying properties and the
  /// symbol list. It refines matching rather than replacing it, because its MatchWithSymbol starts
  /// from the base result and can only add matches. Being internal, it is visible only inside its
  /// own assembly.
  /// </summary>
  internal class GarminSymbolSet : SymbolSet
  {
    /// <summary>
    /// Display name of the set. It is a getter-only auto-property with an initializer, so the value
    /// is set when the instance is built and cannot be reassigned afterwards.
    /// </summary>
    public override string Name { get; } = "Garmin";
    /// <summary>
    /// Prefix shared by the first extra string of most entries below; for example, "g22_Airport"
    /// begins with "g22_". MatchWithSymbol in this class never reads ResourceId. The g16a_ and g16_
    /// prefixes it handles are removed from the incoming name, not compared with this value.
    /// </summary>
    public override string ResourceId { get; } = "g22_";
    /// <summary>
    /// Bitwise OR of the Waypoint and RouteWP members, so the value carries both kinds of point,
    /// whereas LocationArrowsSymbolSet carries only GpsDevice. Because two members are combined, a
    /// test for one of them has to mask with &amp; rather than compare with ==.
    /// </summary>
    public override EnumsConsts.eDatatypes SuitableForDatatypes { get; } = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP;
    /// <summary>
    /// The full table, created once per instance at construction. Each entry gives a numeric code,
    /// a name padded with trailing spaces, and optional further strings; the trailing comment is
    /// the code in decimal, e.g. 0x4000 = 16384 and 0x1e17 = 7703. Codes are not unique: 0x2006
    /// serves both "City (Small)" and "Small City", and 0x00ad both "Lodging" and "Hotel", so a
    /// lookup by code alone can hit several entries. The entries run in three blocks: named
    /// symbols, Custom 0 to 23 at 0x1e00 to 0x1e17 with no extra strings, and a block of cache,
    /// flag, shape, letter, number and aviation symbols.
    /// </summary>
    public override List<Symbol> Symbols { get; } = new List<Symbol>()
    {
      new Symbol(0x4000, "Airport                                 ", "g22_Airport", "g16a_airport"),         // 16384

      new Symbol(0x200c, "Amusement Park                          ", "g22_Amusement Park"),    // 8204
      new Symbol(0x00a9, "Ball Park                               ", "g22_Ball Park"      ),  // 169
      new Symbol(0x0006, "Bank                                    ", "g22_Bank"           , "g16a_bank"),        // 6
      new Symbol(0x000d, "Bar                                     ", "g22_Bar"            , "g16a_bar"),         // 13
      new Symbol(0x2034, "Beach                                   ", "g22_Beach"          , "g16a_beach"),       // 8244
      new Symbol(0x0001, "Bell                                    ", "g22_Bell"           ),  // 1
      new Symbol(0x0096, "Boat Ramp                               ", "g22_Boat Ramp"      ),  // 150
      new Symbol(0x200d, "Bowling                                 ", "g22_Bowling"        ),  // 8205
      new Symbol(0x2029, "Bridge                                  ", "g22_Bridge"         , "g16a_bridge"),      // 8233
      new Symbol(0x202a, "Building                                ", "g22_Building"       , "g16a_building"),    // 8234
      new Symbol(0x0097, "Campground                              ", "g22_Campground"     , "g16a_campground"),  // 151
      new Symbol(0x00aa, "Car                                     ", "g22_Car"            ),  // 170
      new Symbol(0x200e, "Car Rental                              ", "g22_Car Rental"     ),  // 8206
      new Symbol(0x200f, "Car Repair                              ", "g22_Car Repair"     ),  // 8207
      new Symbol(0x202b, "Cemetery                                ", "g22_Cemetery"       , "g16a_cemetery"),    // 8235
      new Symbol(0x202c, "Church                                  ", "g22_Church"         , "g16a_church"),      // 8236
      new Symbol(0x00b3, "Circle with X                           ", "g22_Circle with X"  ),  // 179
      new Symbol(0x200b, "City (Capitol)                          ", "g22_City (Capitol)" ),  // 8203
      new Symbol(0x2008, "City (Large)                            ", "g22_City (Large)"   ),  // 8200
      new Symbol(0x2007, "City (Medium)                           ", "g22_City (Medium)"  ),  // 8199
      new Symbol(0x2006, "City (Small)                            ", "g22_City (Small)"   ),  // 8198
      new Symbol(0x2006, "Small City                              ", "g22_City (Small)"   ),  // 8198
      new Symbol(0x202d, "Civil                                   ", "g22_Civil"          ),  // 8237
      new Symbol(0x2046, "Contact, Afro                           ", "g22_Contact, Afro"  ),  // 8262
      new Symbol(0x2050, "Contact, Alien                          ", "g22_Contact, Alien" ),  // 8272
      new Symbol(0x2042, "Contact, Ball Cap                       ", "g22_Contact, Ball Cap" ),  // 8258
      new Symbol(0x2043, "Contact, Big Ears                       ", "g22_Contact, Big Ears" ),  // 8259
      new Symbol(0x204f, "Contact, Biker                          ", "g22_Contact, Biker" ),  // 8271
      new Symbol(0x2051, "Contact, Bug                            ", "g22_Contact, Bug"   ),  // 8273
      new Symbol(0x2052, "Contact, Cat                            ", "g22_Contact, Cat"   ),  // 8274
      new Symbol(0x2053, "Contact, Dog                            ", "g22_Contact, Dog"   ),  // 8275
      new Symbol(0x2047, "Contact, Dreadlocks                     ", "g22_Contact, Dreadlocks" ),  // 8263
      new Symbol(0x2048, "Contact, Female1                        ", "g22_Contact, Female1" ),  // 8264
      new Symbol(0x2049, "Contact, Female2                        ", "g22_Contact, Female2" ),  // 8265
      new Symbol(0x204a, "Contact, Female3                        ", "g22_Contact, Female3" ),  // 8266
      new Symbol(0x2045, "Contact, Goatee                         ", "g22_Contact, Goatee" ),  // 8261
      new Symbol(0x204c, "Contact, Kung-Fu                        ", "g22_Contact, Kung-Fu" ),  // 8268
      new Symbol(0x2054, "Contact, Pig                            ", "g22_Contact, Pig"   ),  // 8276
      new Symbol(0x204e, "Contact, Pirate                         ", "g22_Contact, Pirate" ),  // 8270
      new Symbol(0x204b, "Contact, Ranger                         ", "g22_Contact, Ranger" ),  // 8267
      new Symbol(0x2041, "Contact, Smiley                         ", "g22_Contact, Smiley" ),  // 8257
      new Symbol(0x2044, "Contact, Spike                          ", "g22_Contact, Spike" ),  // 8260
      new Symbol(0x204d, "Contact, Sumo                           ", "g22_Contact, Sumo"  ),  // 8269
      new Symbol(0x00a5, "Controlled Area                         ", "g22_Controlled Area" ),  // 165
      new Symbol(0x201c, "Convenience Store                       ", "g22_Convenience Store" ),  // 8220
      new Symbol(0x202e, "Crossing                                ", "g22_Crossing"       ),  // 8238
      new Symbol(0x00a4, "Dam                                     ", "g22_Dam"            ),  // 164
      new Symbol(0x00a6, "Danger Area                             ", "g22_Danger Area"    ),  // 166
      new Symbol(0x201a, "Department Store                        ", "g22_Department Store" ),  // 8218
      new Symbol(0x0004, "Diver Down Flag 1                       ", "g22_Diver Down Flag 1" ),  // 4
      new Symbol(0x0005, "Diver Down Flag 2                       ", "g22_Diver Down Flag 1" ),  // 5
      new Symbol(0x009a, "Drinking Water                          ", "g22_Drinking Water" ),  // 154
      new Symbol(0x00b1, "Exit                                    ", "g22_Exit"           ),  // 177
      new Symbol(0x2010, "Fast Food                               ", "g22_Fast Food"      ),  // 8208
      new Symbol(0x0007, "Fishing Area                            ", "g22_Fishing Area"   , "g16a_fishingarea"),  // 7
      new Symbol(0x2011, "Fitness Center                          ", "g22_Fitness Center" ),  // 8209
      new Symbol(0x00b2, "Flag                                    ", "g22_Diver Down Flag 1", "g16a_flag"),        // 178
      new Symbol(0x2035, "Forest                                  ", "g22_Forest"         ),  // 8245
      new Symbol(0x0008, "Gas Station                             ", "g22_Gas Station"    , "g16a_fuel"),        // 8
      new Symbol(0x203f, "Geocache                                ", "g22_Geocache"       , "g16a_geocache"),    // 8255
      new Symbol(0x2040, "Geocache Found                          ", "g22_Geocache Found" , "g16a_geocachefound"),  // 8256
      new Symbol(0x202f, "Ghost Town                              ", "g22_Ghost Town"     ),  // 8239
      new Symbol(0x4009, "Glider Area                             ", "g22_Glider Area"    ),  // 16393
      new Symbol(0x2005, "Golf Course                             ", "g22_Golf Course"    ),  // 8197
      new Symbol(0x0002, "Green Diamond                           ", "g22_Diamond, Green" , "g16_Green Diamond.png"),  // 2
      new Symbol(0x000f, "Green Square                            ", "g22_Square, Green"  ),  // 15
      new Symbol(0x4004, "Heliport                                ", "g22_Heliport"       ),  // 16388
      new Symbol(0x0009, "Horn                                    ", "g22_Horn"           ),  // 9
      new Symbol(0x00ab, "Hunting Area                            ", "g22_Hunting Area"   ),  // 171
      new Symbol(0x009d, "Information                             ", "g22_Information"    ),  // 157
      new Symbol(0x2030, "Levee                                   ", "g22_Levee"          ),  // 8240
      new Symbol(0x000c, "Light                                   ", "g22_Light"          ),  // 12
      new Symbol(0x201d, "Live Theater                            ", "g22_Live Theater"   ),  // 8221
      new Symbol(0x00ad, "Lodging                                 ", "g22_Lodging"        , "g16a_lodging"),     // 173
      new Symbol(0x00ad, "Hotel                                   ", ""                   , ""),        // 173
      new Symbol(0x0015, "Man Overboard                           ", "g22_Man Overboard"  ),  // 21
      new Symbol(0x0000, "Marina                                  ", "g22_Marina"         ),  // 0
      new Symbol(0x009c, "Medical Facility                        ", "g22_Medical Facility" ),  // 156
      new Symbol(0x2003, "Mile Marker                             ", "g22_Mile Marker"    ),  // 8195
      new Symbol(0x2031, "Military                                ", "g22_Military"       ),  // 8241
      new Symbol(0x00ae, "Mine                                    ", "g22_Mine"           ),  // 174
      new Symbol(0x2012, "Movie Theater                           ", "g22_Movie Theater"  , "g16a_movietheater"),  // 8210
      new Symbol(0x2013, "Museum                                  ", "g22_Museum"         ),  // 8211
      new Symbol(0x0016, "Navaid, Amber                           ", "g22_Navaid, Amber"  ),  // 22
      new Symbol(0x0017, "Navaid, Black                           ", "g22_Navaid, Black"  ),  // 23
      new Symbol(0x0018, "Navaid, Blue                            ", "g22_Navaid, Blue"   ),  // 24
      new Symbol(0x0019, "Navaid, Green                           ", "g22_Navaid, Green"  ),  // 25
      new Symbol(0x001a, "Navaid, Green/Red                       ", "g22_Navaid, Green_Red" ),  // 26
      new Symbol(0x001b, "Navaid, Green/White                     ", "g22_Navaid, Green_White" ),  // 27
      new Symbol(0x001c, "Navaid, Orange                          ", "g22_Navaid, Orange" ),  // 28
      new Symbol(0x001d, "Navaid, Red                             ", "g22_Navaid, Red"    ),  // 29
      new Symbol(0x001e, "Navaid, Red/Green                       ", "g22_Navaid, Red_Green" ),  // 30
      new Symbol(0x001f, "Navaid, Red/White                       ", "g22_Navaid, Red_White" ),  // 31
      new Symbol(0x0020, "Navaid, Violet                          ", "g22_Navaid, Violet" ),  // 32
      new Symbol(0x0021, "Navaid, White                           ", "g22_Navaid, Green_White" ),  // 33
      new Symbol(0x0022, "Navaid, White/Green                     ", "g22_Navaid, White_Green" ),  // 34
      new Symbol(0x0023, "Navaid, White/Red                       ", "g22_Navaid, White_Red" ),  // 35
      new Symbol(0x2032, "Oil Field                               ", "g22_Oil Field"      ),  // 8242
      new Symbol(0x400b, "Parachute Area                          ", "g22_Parachute Area" ),  // 16395
      new Symbol(0x009f, "Park                                    ", "g22_Amusement Park" ),  // 159
      new Symbol(0x009e, "Parking Area                            ", "g22_Parking Area"   , "g16a_parking"),  // 158
      new Symbol(0x2014, "Pharmacy                                ", "g22_Pharmacy"       ),  // 8212
      new Symbol(0x00a0, "Picnic Area                             ", "g22_Picnic Area"    ),  // 160
      new Symbol(0x2015, "Pizza                                   ", "g22_Pizza"          ),  // 8213
      new Symbol(0x2016, "Post Office                             ", "g22_Post Office"    ),  // 8214
      new Symbol(0x4005, "Private Field                           ", "g22_Private Field"  ),  // 16389
      new Symbol(0x0025, "Radio Beacon                            ", "g22_Radio Beacon"   ),  // 37
      new Symbol(0x0003, "Red Diamond                             ", "g22_Diamond, Red"   ),  // 3
      new Symbol(0x0010, "Red Square                              ", "g22_Square, Red"    ),  // 16
      new Symbol(0x000a, "Residence                               ", "g22_Residence"      , "g16a_residence"),  // 10
      new Symbol(0x000a, "House                                   ", ""                   , ""),        // 10
      new Symbol(0x000b, "Restaurant                              ", "g22_Restaurant"     , "g16a_restaurant"),  // 11
      new Symbol(0x00a7, "Restricted Area                         ", "g22_Restricted Area" ),  // 167
      new Symbol(0x0098, "Restroom                                ", "g22_Restroom"       ),  // 152
      new Symbol(0x2017, "RV Park                                 ", "g22_RV Park"        ),  // 8215
      new Symbol(0x2022, "Scales                                  ", "g22_Scales"         ),  // 8226
      new Symbol(0x00a1, "Scenic Area                             ", "g22_Scenic Area"    ),  // 161
      new Symbol(0x2018, "School                                  ", "g22_School"         ),  // 8216
      new Symbol(0x4012, "Seaplane Base                           ", "g22_Seaplane Base"  ),  // 16402
      new Symbol(0x0013, "Shipwreck                               ", "g22_Shipwreck"      , "g16a_shipwreck"),  // 19
      new Symbol(0x00ac, "Shopping Center                         ", "g22_Shopping Center", "g16a_shopping"),  // 172
      new Symbol(0x4008, "Short Tower                             ", "g22_Short Tower"    ),  // 16392
      new Symbol(0x0099, "Shower                                  ", "g22_Shower"         ),  // 153
      new Symbol(0x00a2, "Skiing Area                             ", "g22_Skiing Area"    ),  // 162
      new Symbol(0x000e, "Skull and Crossbones                    ", "g22_Skull and Crossbones", "g16a_skull"),  // 14
      new Symbol(0x4006, "Soft Field                              ", "g22_Soft Field"     ),  // 16390
      new Symbol(0x2019, "Stadium                                 ", "g22_Stadium"        , "g16a_stadium"),  // 8217
      new Symbol(0x2036, "Summit                                  ", "g22_Summit"         ),  // 8246
      new Symbol(0x00a3, "Swimming Area                           ", "g22_Swimming Area"  ),  // 163
      new Symbol(0x4007, "Tall Tower                              ", "g22_Tall Tower"     , "g16a_tower"),       // 16391
      new Symbol(0x009b, "Telephone                               ", "g22_Telephone"      ),  // 155
      new Symbol(0x2023, "Toll Booth                              ", "g22_Toll Booth"     ),  // 8227
      new Symbol(0x2004, "TracBack Point                          ", "g22_TracBack Point" ),  // 8196
      new Symbol(0x00af, "Trail Head                              ", "g22_Trail Head"     ),  // 175
      new Symbol(0x00b0, "Truck Stop                              ", "g22_Truck Stop"     ),  // 176
      new Symbol(0x2033, "Tunnel                                  ", "g22_Tunnel"         , "g16a_tunnel"),      // 8243
      new Symbol(0x400a, "Ultralight Area                         ", "g22_Ultralight Area" ),  // 16394
      new Symbol(0x205a, "Water Hydrant                           ", "g22_Water Hydrant"  ),  // 8282
      new Symbol(0x0012, "Waypoint                                ", "g22_Waypoint"       , "waypoint dot", "g16a_square"),  // 18
      new Symbol(0x0011, "White Buoy                              ", "g22_Buoy, White"    ),  // 17
      new Symbol(0x0024, "White Dot                               ", "g22_Dot, White"     , "white dot", "g16a_circle"),  // 36
      new Symbol(0x201b, "Zoo                                     ", "g22_Zoo"            , "g16a_zoo"),         // 8219

      new Symbol(0x1e00, "Custom 0                                "),       // 7680
      new Symbol(0x1e01, "Custom 1                                "),       // 7681
      new Symbol(0x1e02, "Custom 2                                "),       // 7682
      new Symbol(0x1e03, "Custom 3                                "),       // 7683
      new Symbol(0x1e04, "Custom 4                                "),       // 7684
      new Symbol(0x1e05, "Custom 5                                "),       // 7685
      new Symbol(0x1e06, "Custom 6                                "),       // 7686
      new Symbol(0x1e07, "Custom 7                                "),       // 7687
      new Symbol(0x1e08, "Custom 8                                "),       // 7688
      new Symbol(0x1e09, "Custom 9                                "),       // 7689
      new Symbol(0x1e0a, "Custom 10                               "),       // 7690
      new Symbol(0x1e0b, "Custom 11                               "),       // 7691
      new Symbol(0x1e0c, "Custom 12                               "),       // 7692
      new Symbol(0x1e0d, "Custom 13                               "),       // 7693
      new Symbol(0x1e0e, "Custom 14                               "),       // 7694
      new Symbol(0x1e0f, "Custom 15                               "),       // 7695
      new Symbol(0x1e10, "Custom 16                               "),       // 7696
      new Symbol(0x1e11, "Custom 17                               "),       // 7697
      new Symbol(0x1e12, "Custom 18                               "),       // 7698
      new Symbol(0x1e13, "Custom 19                               "),       // 7699
      new Symbol(0x1e14, "Custom 20                               "),       // 7700
      new Symbol(0x1e15, "Custom 21                               "),       // 7701
      new Symbol(0x1e16, "Custom 22                               "),       // 7702
      new Symbol(0x1e17, "Custom 23                               "),       // 7703


      new Symbol(0x2023, "Micro-Cache                             ", "g22_Geocache"       ), // 8227
      new Symbol(0x00a1, "Virtual cache                           ", "g22_Geocache"       ), // 161
      new Symbol(0x2019, "Multi-Cache                             ", "g22_Multi_Cache"    ), // 8217
      new Symbol(0x009d, "Unknown Cache                           ", "g22_Geocache"       ), // 157
      new Symbol(0x00b2, "Locationless (Reverse) Cache            ", "g22_Geocache"       ), // 178
      new Symbol(0x2016, "Post Office                             ", "g22_Post Office"    ), // 8214
      new Symbol(0x00a0, "Event Cache                             "                       ), // 160
      new Symbol(0x201d, "Webcam Cache                            "                       ), // 8221
      new Symbol(0x205e, "Flag, Red                               ", "g22_Flag, Red"      ), // 8286
      new Symbol(0x205c, "Flag, Blue                              ", "g22_Flag, Blue"     ), // 8284
      new Symbol(0x205d, "Flag, Green                             ", "g22_Flag, Green"    ), // 8285
      new Symbol(0x2061, "Pin, Red                                ", "g22_Pin, Red"       ), // 8289
      new Symbol(0x205f, "Pin, Blue                               ", "g22_Pin, Blue"      ), // 8287
      new Symbol(0x2060, "Pin, Green                              ", "g22_Pin, Green"     ), // 8288
      new Symbol(0x2064, "Block, Red                              ", "g22_Block, Red"     ), // 8292
      new Symbol(0x2062, "Block, Blue                             ", "g22_Block, Blue"    ), // 8290
      new Symbol(0x2063, "Block, Green                            ", "g22_Block, Green"   ), // 8291
      new Symbol(0x2065, "Bike Trail                              ", "g22_Bike Trail"     ), // 8293
      new Symbol(0x00b5, "Fishing Hot Spot Facility               ", "g22_Fishing Hot Spot Facility" ), // 181
      new Symbol(0x2039, "Police Station                          ", "g22_Police Station" ), // 8249
      new Symbol(0x203b, "Ski Resort                              ", "g22_Ski Resort"     ), // 8251
      new Symbol(0x203c, "Ice Skating                             ", "g22_Ice Skating"    ), // 8252
      new Symbol(0x203d, "Wrecker                                 ", "g22_Wrecker"        ), // 8253
      new Symbol(0x00b8, "Anchor Prohibited                       ", "g22_Anchor Prohibited" ), // 184
      new Symbol(0x00b9, "Beacon                                  ", "g22_Beacon"         ), // 185
      new Symbol(0x00ba, "Coast Guard                             ", "g22_Coast Guard"    ), // 186
      new Symbol(0x00bb, "Reef                                    ", "g22_Reef"           ), // 187
      new Symbol(0x00bc, "Weed Bed                                ", "g22_Weed Bed"       ), // 188
      new Symbol(0x00bd, "Dropoff                                 ", "g22_Dropoff"        ), // 189
      new Symbol(0x00be, "Dock                                    ", "g22_Dock"           ), // 190
      new Symbol(0x20a7, "Asian Food                              "                       ), // 8359
      new Symbol(0x2068, "Blue Circle                             ", "g22_Circle, Blue"   ), // 8296
      new Symbol(0x206b, "Blue Diamond                            ", "g22_Diamond, Blue"  ), // 8299
      new Symbol(0x207d, "Blue Letter A                           ", "g22_Letter A, Blue" ), // 8317
      new Symbol(0x207e, "Blue Letter B                           ", "g22_Letter A, Blue" ), // 8318
      new Symbol(0x207f, "Blue Letter C                           ", "g22_Letter C, Blue" ), // 8319
      new Symbol(0x2080, "Blue Letter D                           ", "g22_Letter D, Blue" ), // 8320
      new Symbol(0x2095, "Blue Number 0                           ", "g22_Number 0, Blue" ), // 8341
      new Symbol(0x2096, "Blue Number 1                           ", "g22_Number 1, Blue" ), // 8342
      new Symbol(0x2097, "Blue Number 2                           ", "g22_Number 0, Blue" ), // 8343
      new Symbol(0x2098, "Blue Number 3                           ", "g22_Number 3, Blue" ), // 8344
      new Symbol(0x2099, "Blue Number 4                           ", "g22_Number 4, Blue" ), // 8345
      new Symbol(0x209a, "Blue Number 5                           ", "g22_Number 5, Blue" ), // 8346
      new Symbol(0x209b, "Blue Number 6                           ", "g22_Number 6, Blue" ), // 8347
      new Symbol(0x209c, "Blue Number 7                           ", "g22_Number 7, Blue" ), // 8348
      new Symbol(0x209d, "Blue Number 8                           ", "g22_Number 8, Blue" ), // 8349
      new Symbol(0x209e, "Blue Number 9                           ", "g22_Number 9, Blue" ), // 8350
      new Symbol(0x206e, "Blue Oval                               ", "g22_Oval, Blue"     ), // 8302
      new Symbol(0x2071, "Blue Rectangle                          ", "g22_Rectangle, Blue" ), // 8305
      new Symbol(0x2074, "Blue Square                             ", "g22_Square, Blue"   ), // 8308
      new Symbol(0x209f, "Blue Triangle                           ", "g22_Triangle, Blue" ), // 8351
      new Symbol(0x203e, "Border Crossing (Port Of Entry)         "                       ), // 8254
      new Symbol(0x00b6, "Bottom Conditions                       "                       ), // 182
      new Symbol(0x20a8, "Deli                                    "                       ), // 8360
      new Symbol(0x2024, "Elevation point                         "                       ), // 8228
      new Symbol(0x2025, "Exit without services                   "                       ), // 8229
      new Symbol(0x400e, "First approach fix                      "                       ), // 16398
      new Symbol(0x203a, "Gambling/casino                         "                       ), // 8250
      new Symbol(0x2028, "Geographic place name, land             "                       ), // 8232
      new Symbol(0x2026, "Geographic place name, Man-made         "                       ), // 8230
      new Symbol(0x2027, "Geographic place name, water            "                       ), // 8231
      new Symbol(0x2067, "Green circle                            ", "g22_Circle, Green"  ), // 8295
      new Symbol(0x2079, "Green Letter A                          ", "g22_Letter A, Green" ), // 8313
      new Symbol(0x207b, "Green Letter B                          ", "g22_Letter B, Green" ), // 8315
      new Symbol(0x207a, "Green Letter C                          ", "g22_Letter C, Green" ), // 8314
      new Symbol(0x207c, "Green Letter D                          ", "g22_Letter D, Green" ), // 8316
      new Symbol(0x208b, "Green Number 0                          ", "g22_Number 0, Green" ), // 8331
      new Symbol(0x208c, "Green Number 1                          ", "g22_Number 1, Green" ), // 8332
      new Symbol(0x208d, "Green Number 2                          ", "g22_Number 0, Green" ), // 8333
      new Symbol(0x208e, "Green Number 3                          ", "g22_Number 3, Green" ), // 8334
      new Symbol(0x208f, "Green Number 4                          ", "g22_Number 4, Green" ), // 8335
      new Symbol(0x2090, "Green Number 5                          ", "g22_Number 5, Green" ), // 8336
      new Symbol(0x2091, "Green Number 6                          ", "g22_Number 6, Green" ), // 8337
      new Symbol(0x2092, "Green Number 7                          ", "g22_Number 7, Green" ), // 8338
      new Symbol(0x2093, "Green Number 8                          ", "g22_Number 8, Green" ), // 8339
      new Symbol(0x2094, "Green Number 9                          ", "g22_Number 9, Green" ), // 8340
      new Symbol(0x206d, "Green Oval                              ", "g22_Oval, Green"    ), // 8301
      new Symbol(0x2070, "Green Rectangle                         ", "g22_Rectangle, Green" ), // 8304
      new Symbol(0x20a0, "Green Triangle                          ", "g22_Triangle, Green" ), // 8352
      new Symbol(0x4001, "Intersection                            "                       ), // 16385
      new Symbol(0x2009, "Intl freeway hwy                        "                       ), // 8201
      new Symbol(0x200a, "Intl national hwy                       "                       ), // 8202
      new Symbol(0x20a9, "Italian food                            "                       ), // 8361
      new Symbol(0x2038, "Large exit without services             "                       ), // 8248
      new Symbol(0x2037, "Large Ramp intersection                 "                       ), // 8247
      new Symbol(0x400f, "Localizer Outer Marker                  "                       ), // 16399
      new Symbol(0x4010, "Missed approach point                   "                       ), // 16400
      new Symbol(0x4002, "Non-directional beacon                  "                       ), // 16386
      new Symbol(0x00a8, "Null                                    "                       ), // 168
      new Symbol(0x00b4, "Open 24 Hours                           "                       ), // 180
      new Symbol(0x201e, "Ramp intersection                       "                       ), // 8222
      new Symbol(0x2066, "Red circle                              ", "g22_Circle, Red"    ), // 8294
      new Symbol(0x2075, "Red Letter A                            ", "g22_Letter A, Red"  ), // 8309
      new Symbol(0x2076, "Red Letter B                            ", "g22_Letter B, Red"  ), // 8310
      new Symbol(0x2077, "Red Letter C                            ", "g22_Letter C, Red"  ), // 8311
      new Symbol(0x2078, "Red Letter D                            ", "g22_Letter A, Red"  ), // 8312
      new Symbol(0x2081, "Red Number 0                            ", "g22_Number 0, Red"  ), // 8321
      new Symbol(0x2082, "Red Number 1                            ", "g22_Number 1, Red"  ), // 8322
      new Symbol(0x2083, "Red Number 2                            ", "g22_Number 0, Red"  ), // 8323
      new Symbol(0x2084, "Red Number 3                            ", "g22_Number 3, Red"  ), // 8324
      new Symbol(0x2085, "Red Number 4                            ", "g22_Number 4, Red"  ), // 8325
      new Symbol(0x2086, "Red Number 5                            ", "g22_Number 5, Red"  ), // 8326
      new Symbol(0x2087, "Red Number 6                            ", "g22_Number 6, Red"  ), // 8327
      new Symbol(0x2088, "Red Number 7                            ", "g22_Number 7, Red"  ), // 8328
      new Symbol(0x2089, "Red Number 8                            ", "g22_Number 8, Red"  ), // 8329
      new Symbol(0x208a, "Red Number 9                            ", "g22_Number 9, Red"  ), // 8330
      new Symbol(0x206c, "Red Oval                                ", "g22_Oval, Red"      ), // 8300
      new Symbol(0x206f, "Red Rectangle                           ", "g22_Rectangle, Red" ), // 8303
      new Symbol(0x20a1, "Red Triangle                            ", "g22_Triangle, Red"  ), // 8353
      new Symbol(0x20aa, "Seafood                                 "                       ), // 8362
      new Symbol(0x2002, "State Hwy                               "                       ), // 8194
      new Symbol(0x20ab, "Steak                                   "                       ), // 8363
      new Symbol(0x201f, "Street Intersection                     "                       ), // 8223
      new Symbol(0x4011, "TACAN                                   "                       ), // 16401
      new Symbol(0x00b7, "Tide/Current PRediction Station         "                       ), // 183
      new Symbol(0x00bf, "U Marina                                "                       ), // 191
      new Symbol(0x2001, "US hwy                                  "                       ), // 8193
      new Symbol(0x00c1, "U stump                                 ", "g22_Stump"          ), // 193
      new Symbol(0x4003, "VHF Omni-range                          "                       ), // 16387
      new Symbol(0x400d, "VOR-DME                                 "                       ), // 16397
      new Symbol(0x400c, "VOR/TACAN                               "                       ), // 16396
    };
    private static List<Symbol> _symbols16 = new List<Symbol>()
    {
      new Symbol( 0, "Square"                        , ""                  , "" ),
      new Symbol( 1, "House"                         , ""                      , "" ),
      new Symbol( 2, "Gas Station"                   , ""                  , "" ),
      new Symbol( 3, "Car"                           , ""                   , "" ),
      new Symbol( 4, "Fishing Area"                  , ""                  , "" ),
      new Symbol( 5, "Boat"                          , ""                   , "" ),
      new Symbol( 6, "Anchorage"                     , ""                  , "" ),
      new Symbol( 7, "Sunken Wreck"                  , ""                  , "" ),
      new Symbol( 8, "Exit"                          , ""                  , "" ),
      new Symbol( 9, "Skull and Crossbones"          , ""                  , "" ),
      new Symbol(10, "Flag), Bouy"                   , ""                  , "" ),
      new Symbol(11, "Campground"                    , ""                  , "" ),
      new Symbol(12, "Circle with X"                 , ""                  , "" ),
      new Symbol(13, "Hunting"                       , ""                  , "" ),
      new Symbol(14, "Medical Facility"              , ""                  , "" ),
      new Symbol(15, "TracBac"                       , ""                  , "" ),
    };

    /// <summary>
    /// Decides whether markstyle_symbol names the given entry, in three stages whose order matters:
    /// the base SymbolSet test, then an exclusive exact match on alternate names across the whole
    /// list, then a loose substring test. A true from an earlier stage ends the call. The exclusive
    /// stage comes before the loose one so that a name owned exactly by one entry cannot also match
    /// others through substrings. For example, if "g16a_square" is one entry's alternate name, the
    /// stripped "square" would otherwise also be found inside strings such as "g22_Square, Green"
    /// and "g22_Square, Red".
    /// </summary>
    public override bool MatchWithSymbol(Symbol symbol, string markstyle_symbol)
    {
      // The base result comes first. This override only adds further ways to match, so anything
      // the base accepts stays accepted here.
      var m = base.MatchWithSymbol(symbol, markstyle_symbol);
      // Returning early skips the exclusive check below. That check walks all of Symbols through
      // Exists on every call that gets that far.
      if (m) return m;

      // A name that equals an alternate name of some entry in the list belongs to that entry only.
      if (!string.IsNullOrEmpty(markstyle_symbol) && Symbols.Exists(s => IsAltName(s, markstyle_symbol)))
        return IsAltName(symbol, markstyle_symbol);

      // Reaching this line means the name is empty or is not any entry's exact alternate name.
      // String.Replace is ordinal and case-sensitive, and it removes every occurrence, not only a
      // leading one. So "g16_Green Diamond.png" becomes "Green Diamond" and "g16a_airport" becomes
      // "airport", while "G16A_airport" is left unchanged. The two prefix replacements do not
      // interfere, because "g16_" never occurs inside "g16a_".
      var unified_symbol = markstyle_symbol.Replace("g16a_", "").Replace("g16_", "").Replace(".png", "");
      // This is the loose test against the entry's Resource. With the stripped "airport", an entry
      // whose Resource is "g22_Airport" can match. Because it is a substring test, a short
      // stripped name can hit several entries. For example, "g16a_Park" strips to "Park", which
      // occurs in "g22_Amusement Park", "g22_Ball Park" and "g22_Parking Area".
      if (symbol.Resource.ContainsCaseInvariant(unified_symbol)) return true;
      // The three loose tests are independent and any one of them is enough. Their order only
      // decides which comparison ends the call, not the result.
      if (symbol.AltName1.ContainsCaseInvariant(unified_symbol)) return true;
      if (symbol.AltName2.ContainsCaseInvariant(unified_symbol)) return true;
      // False here means the base test, the exclusive alternate-name stage and all three substring
      // tests have failed for this entry.
      return false;
    }

    /// <summary>
    /// Exact alternate-name test that MatchWithSymbol uses twice: once inside Symbols.Exists to ask
    /// whether any entry owns the name, and once to answer for the entry being matched. The
    /// comparison is ordinal and ignores case, so "G16A_SQUARE" equals "g16a_square". No trimming
    /// is done, so a name with extra spaces does not equal it.
    /// </summary>
    private static bool IsAltName(Symbol symbol, string name)
    {
      // Either alternate name is enough, and the || stops at the first equal one. The static
      // string.Equals accepts nulls and returns true only when both sides are null. So with the
      // non-empty name the caller supplies, a null AltName1 just compares unequal and AltName2 is
      // still checked without throwing.
      return string.Equals(symbol.AltName1, name, StringComparison.OrdinalIgnoreCase)
          || string.Equals(symbol.AltName2, name, StringComparison.OrdinalIgnoreCase);
    }
  }
}
