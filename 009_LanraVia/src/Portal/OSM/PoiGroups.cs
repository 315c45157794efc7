/*
 * Declares a fixed catalogue of point-of-interest types by calling the poigroup constructor in one
 * long sequence. A one-argument call names a section. Each three-argument call after it gives an
 * entry's first name, a description and a filter string of OpenStreetMap-style key=value tags.
 * Nothing here stores the created objects, so any effect of the list comes from the poigroup
 * constructor. The order of the calls is the only link between an entry and the section heading
 * above it.
 */
namespace LanraVia.Portal.OSM
{
    /// <summary>
    /// Has no fields. Its single member, Init, is private, so it can only be called from inside
    /// this class.
    /// </summary>
    class PoiGroups
    {
        /// <summary>
        /// The filter strings use a small notation written as plain text. A comma separates
        /// alternative tags, as in 'amenity=restaurant, amenity=food_court'. A '+' joins a further
        /// tag to a base tag, as in 'historic=castle + castle_type=manor'. The word 'or' appears
        /// inside some '+' parts, and '*' stands as the value in 'religion=*', 'shop=*' and
        /// 'capital=*'. Spacing is not uniform: most lists use ', ', one uses a bare ',', and the
        /// memorial entries write '+' without spaces.
        /// </summary>
        static void Init()
        {
            #region ---------- Gastronomy
            // Eight entries, all amenity= values except Outdoor seating, which uses
            // leisure=outdoor_seating. Restaurant is the only entry here that lists two tags,
            // restaurant and food_court. The ice-cream entry uses amenity=ice_cream;
            // shop=ice_cream appears separately under Shops and services as "Shop ice cream".
            new poigroup("Gastronomy");

            // Bar
            new poigroup("Bar", "Bar", "amenity=bar");

            // Cafe
            new poigroup("Cafe", "Cafe", "amenity=cafe");

            // Ice-cream
            new poigroup("Ice-cream", "Ice cream shop (for direct consumption)", "amenity=ice_cream");

            // Restaurant
            new poigroup("Restaurant", "Restaurant (except fast food) or food court", "amenity=restaurant, amenity=food_court");

            // Fast-food
            new poigroup("Fast-food", "Fast food restaurant or snack bar or sandwich bar or similar", "amenity=fast_food");

            // Biergarten
            new poigroup("Biergarten", "Biergarten (traditional sense)", "amenity=biergarten");

            // Pub
            new poigroup("Pub", "Pub", "amenity=pub");

            // Outdoor-seating
            new poigroup("Outdoor seating", "A seating area, usually for the consumption of food and drink from neighbouring cafes and restaurants, often belonging to one or more of them, but not necessarily adjacent.", "leisure=outdoor_seating");

            #endregion ----------

            #region ---------- Culture, entertainment and arts
            // Twelve entries with mixed keys. Most use amenity=, Museum and Artwork use tourism=,
            // and Amusement arcade uses leisure=. Arts centre lists amenity=arts_centre and
            // tourism=gallery as alternatives.
            new poigroup("Culture, entertainment and arts");

            // Library
            new poigroup("Library", "Library", "amenity=library");

            // Public-bookcase
            new poigroup("Public_bookcase", "Public bookcase", "amenity=public_bookcase");

            // Cinema
            new poigroup("Cinema", "Cinema", "amenity=cinema");

            // Theatre
            new poigroup("Theatre", "Theatre", "amenity=theatre");

            // Museum
            new poigroup("Museum", "Museum", "tourism=museum");

            // Arts-centre
            new poigroup("Arts centre", "Arts centre", "amenity=arts_centre, tourism=gallery");

            // Internet-cafe
            new poigroup("Internet cafe", "Internet cafe", "amenity=internet_cafe");

            // Nightclub
            new poigroup("Nightclub", "Nightclub", "amenity=nightclub");

            // Casino
            new poigroup("Casino", "Casino", "amenity=casino");

            // Amusement-arcade
            new poigroup("Amusement arcade", "A venue with pay-to-play games", "leisure=amusement_arcade");

            // Community-centre
            new poigroup("Community centre", "Community centre", "amenity=community_centre");

            // Artwork
            new poigroup("Artwork", "Artwork", "tourism=artwork");

            #endregion ----------

            #region ---------- Historical objects
            // Fifteen entries. Four share the base tag historic=castle: Fortress, Palace and Manor
            // narrow it with castle_type values after '+', and Castle, listed after them, carries
            // only the plain tag. Fortress and Palace each join two castle_type values with 'or'.
            // The memorial entries run the other way: plain historic=memorial comes first, then
            // Plaque, Statue, Bust and Stone add memorial= values. Obelisk uses man_made=obelisk
            // rather than a historic= tag.
            new poigroup("Historical objects");

            // Historic-fort
            new poigroup("Historic fort", "Military historic fort", "historic=fort");

            // Fortress
            new poigroup("Fortress", "Defensive castle or Fortress", "historic=castle + castle_type=defensive or castle_type=fortress");

            // Palace
            new poigroup("Palace", "A palace or Stately home", "historic=castle + castle_type=palace or castle_type=stately");

            // Manor
            new poigroup("Manor", "A manor house", "historic=castle + castle_type=manor");

            // Castle
            new poigroup("Castle", "A castle", "historic=castle");

            // City-gate
            new poigroup("City gate", "A city gate", "historic=city_gate");

            // Carto-shrine
            new poigroup("Carto shrine", "Historical shrine", "historic=wayside_shrine");

            // Archaeological-site
            new poigroup("Archaeological-site", "Place in which objects of historic interest are preserved", "historic=archaeological_site");

            // Memorial
            new poigroup("Memorial", "Memorial (standard size)", "historic=memorial");

            // Plaque
            new poigroup("Plaque", "Memorial plaque", "historic=memorial+memorial=plaque");

            // Statue
            new poigroup("Statue", "Statue", "historic=memorial+memorial=statue");

            // Bust
            new poigroup("Bust", "Bust", "historic=memorial+memorial=bust");

            // Stone
            new poigroup("Stone", "Specifies a memorial as a stone", "historic=memorial+memorial=stone");

            // Obelisk
            new poigroup("Obelisk", "Obelisk", "man_made=obelisk");

            // Monument
            new poigroup("Monument", "Monument", "historic=monument");

            #endregion ----------

            #region ---------- Leisure, recreation and sports
            // Fourteen entries, mostly leisure= tags. Public bath and Boat rental use amenity=,
            // and Massage uses shop=massage. Water park covers water_park and swimming_area, and
            // Fitness covers fitness_centre and fitness_station, each as two comma-separated
            // alternatives.
            new poigroup("Leisure, recreation and sports");

            // Playground
            new poigroup("Playground", "Playground", "leisure=playground");

            // Golf-icon
            new poigroup("Golf-icon", "Golf course", "leisure=golf_course");

            // Miniature-golf
            new poigroup("Miniature golf", "Miniature golf course", "leisure=miniature_golf");

            // Bowling-alley
            new poigroup("Bowling alley", "Bowling center", "leisure=bowling_alley");

            // Water-park
            new poigroup("Water park", "Water park, swimming area, swimming pool", "leisure=water_park, leisure=swimming_area");

            // Beach-resort
            new poigroup("Beach resort", "A managed beach", "leisure=beach_resort");

            // Public-bath
            new poigroup("Public bath", "A location where the public may bathe in common", "amenity=public_bath");

            // Sauna
            new poigroup("Sauna", "Sauna", "leisure=sauna");

            // Massage
            new poigroup("Massage", "Massage shop", "shop=massage");

            // Fitness
            new poigroup("Fitness", "Fitness centre, fitness station", "leisure=fitness_centre, leisure=fitness_station");

            // Dog-park
            new poigroup("Dog park", "Dog park", "leisure=dog_park");

            // Fishing
            new poigroup("Fishing", "A public place for fishing", "leisure=fishing");

            // Transport-slipway
            new poigroup("Transport slipway", "Slipway for boats", "leisure=slipway");

            // Boat-rental
            new poigroup("Boat rental", "Boat rental", "amenity=boat_rental");

            #endregion ----------

            #region ---------- Waste management
            // Three amenity= entries, including Toilets with amenity=toilets. The word 'toilet' in
            // the Toilet group of OnlinePoisPoiSource is contained in that tag value.
            new poigroup("Waste management");

            // Recycling
            new poigroup("Recycling", "Recycling container or recycling centre", "amenity=recycling");

            // Waste-basket
            new poigroup("Waste-basket", "Waste basket", "amenity=waste_basket");

            // Toilets
            new poigroup("Toilets", "Public toilets", "amenity=toilets");

            #endregion ----------

            #region ---------- Outdoor
            // Thirteen entries across three keys. amenity= covers bench, bbq, drinking water,
            // shower, fountain, shelter and hunting stand. leisure= covers picnic table, firepit
            // and bird hide. tourism= covers picnic, camp and caravan sites. The heading text
            // "Outdoor" is also the first argument of an entry under Shops and services.
            new poigroup("Outdoor");

            // Bench
            new poigroup("Bench", "Bench", "amenity=bench");

            // Table
            new poigroup("Table", "Picnic table", "leisure=picnic_table");

            // Picnic-site
            new poigroup("Picnic site", "Picnic site", "tourism=picnic_site");

            // Bbq
            new poigroup("Bbq", "Barbeque", "amenity=bbq");

            // Firepit
            new poigroup("Firepit", "Fireplace", "leisure=firepit");

            // Drinking-water
            new poigroup("Drinking-water", "Drinking water, bubbler, drinking fountain", "amenity=drinking_water");

            // Shower
            new poigroup("Shower", "Shower", "amenity=shower");

            // Fountain
            new poigroup("Fountain", "Fountain (recreational/decorational)", "amenity=fountain");

            // Camping
            new poigroup("Camping", "Campsite, campground", "tourism=camp_site");

            // Caravan
            new poigroup("Caravan", "Caravan site, caravan park, RV park", "tourism=caravan_site");

            // Shelter
            new poigroup("Shelter", "Shelter (e.g. weather shelter)", "amenity=shelter");

            // Hunting-stand
            new poigroup("Hunting-stand", "Hunting stand", "amenity=hunting_stand");

            // Bird-hide
            new poigroup("Bird hide", "Bird hide", "leisure=bird_hide");

            #endregion ----------

            #region ---------- Tourism and accommodation
            // Sixteen tourism= entries. The first, named "Information.12", carries the plain
            // tourism=information tag, and the next six add an information= value after '+':
            // office, terminal, audioguide, guidepost, map and board. The accommodation entries
            // from Alpinehut to Motel each hold one tourism= value. Several of these values
            // contain words from the Accommodation group of OnlinePoisPoiSource: hotel, hostel,
            // motel, chalet and guest.
            new poigroup("Tourism and accommodation");

            // Information
            new poigroup("Information.12", "Point of information", "tourism=information");

            // Office
            new poigroup("Office", "Tourism-Information", "tourism=information + information=office");

            // Terminal
            new poigroup("Terminal", "Information terminal", "tourism=information + information=terminal");

            // Audioguide
            new poigroup("Audioguide", "Audioguide", "tourism=information + information=audioguide");

            // Guidepost
            new poigroup("Guidepost", "Guidepost", "tourism=information + information=guidepost");

            // Map
            new poigroup("Map", "Board with a map", "tourism=information + information=map");

            // Board
            new poigroup("Board", "Information board", "tourism=information + information=board");

            // Viewpoint
            new poigroup("Viewpoint", "Viewpoint", "tourism=viewpoint");

            // Alpinehut
            new poigroup("Alpinehut", "Alpine hut", "tourism=alpine_hut");

            // Chalet
            new poigroup("Chalet", "Chalet (holiday cottage)", "tourism=chalet");

            // Wilderness-hut
            new poigroup("Wilderness hut", "Wilderness hut", "tourism=wilderness_hut");

            // Guest-house
            new poigroup("Guest house", "Guest house", "tourism=guest_house");

            // Apartment
            new poigroup("Apartment", "Apartment", "tourism=apartment");

            // Hostel
            new poigroup("Hostel", "Hostel", "tourism=hostel");

            // Hotel
            new poigroup("Hotel", "Hotel", "tourism=hotel");

            // Motel
            new poigroup("Motel", "Motel", "tourism=motel");

            #endregion ----------

            #region ---------- Finance
            // Three amenity= entries, atm, bank and bureau_de_change. These are the same three
            // words that make up the Money group in OnlinePoisPoiSource.
            new poigroup("Finance");

            // Atm
            new poigroup("Atm", "ATM or cash point", "amenity=atm");

            // Bank
            new poigroup("Bank", "Bank", "amenity=bank");

            // Bureau-de-change
            new poigroup("Bureau de change", "Bureau de change", "amenity=bureau_de_change");

            #endregion ----------

            #region ---------- Healthcare
            // Six entries: five use amenity=, and Medical supply uses shop=medical_supply. Doctors
            // lists amenity=doctors and amenity=clinic as alternatives, so clinics have no entry
            // of their own in this section.
            new poigroup("Healthcare");

            // Dentist
            new poigroup("Dentist", "Dentist", "amenity=dentist");

            // Doctors
            new poigroup("Doctors", "Doctor's practice/surgery or a small clinic", "amenity=doctors, amenity=clinic");

            // Veterinary
            new poigroup("Veterinary", "Veterinary", "amenity=veterinary");

            // Hospital
            new poigroup("Hospital", "Hospital", "amenity=hospital");

            // Pharmacy
            new poigroup("Pharmacy", "Pharmacy", "amenity=pharmacy");

            // Medical-supply
            new poigroup("Medical supply", "A store where you can buy medical equipmen", "shop=medical_supply");

            #endregion ----------

            #region ---------- Electricity
            // Three entries on the power key. Power wind is the only filter here with both '+' and
            // 'or', written as "power=generator + generator:source=wind or power_source=wind". The
            // tags power=tower and power=pole return under Masts and towers, named "Power tower"
            // (the same name as here) and "Power tower small".
            new poigroup("Electricity");

            // Power-wind
            new poigroup("Power wind", "Wind turbine", "power=generator + generator:source=wind or power_source=wind");

            // Power tower
            new poigroup("Power tower", "Electricity pylon", "power=tower");

            // Power-pole
            new poigroup("Power pole", "Small electricity pole", "power=pole");

            #endregion ----------

            #region ---------- Communication
            // Four entries: three amenity= tags, and Emergency phone on emergency=phone. Two first
            // arguments, "Telephone.16" and "Emergency phone.16", end in ".16", which is passed as
            // part of the string like any other characters.
            new poigroup("Communication");

            // Post-box
            new poigroup("Post box", "Post box", "amenity=post_box");

            // Post-office
            new poigroup("Post-office", "Post office", "amenity=post_office");

            // Telephone
            new poigroup("Telephone.16", "Public telephone", "amenity=telephone");

            // Emergency-phone
            new poigroup("Emergency phone.16", "Emergency phone", "emergency=phone");

            #endregion ----------

            #region ---------- Miscellaneous public services
            // Two amenity= entries, fire_station and social_facility. Police and the other state
            // services are listed under Governmental institutions instead.
            new poigroup("Miscellaneous public services");

            // Fire-station
            new poigroup("Fire-station", "Fire station", "amenity=fire_station");

            // Social-facility
            new poigroup("Social facility", "Social facility", "amenity=social_facility");

            #endregion ----------

            #region ---------- Transportation
            // Twenty-three entries across amenity=, shop=, highway=, railway= and aeroway=. The
            // two vending-machine entries share amenity=vending_machine and differ only by the
            // vending= value after '+'. Parking entrance is narrowed to parking=underground. The
            // railway entry lists station, halt and tram_stop as three alternatives. Bus stops use
            // highway=bus_stop, while bus stations use amenity=bus_station. Car repair is the only
            // shop= tag here.
            new poigroup("Transportation");

            // Parking
            new poigroup("Parking", "Car parking", "amenity=parking");

            // Parking-entrance
            new poigroup("Parking entrance", "Underground parking entrance", "amenity=parking_entrance + parking=underground");

            // Parking-tickets
            new poigroup("Parking tickets", "A machine selling tickets for parking", "amenity=vending_machine + vending=parking_tickets");

            // Car-rental
            new poigroup("Rental-car", "Rent a car", "amenity=car_rental");

            // Car-repair
            new poigroup("Car repair", "Car repair service", "shop=car_repair");

            // Vehicle-inspection
            new poigroup("Vehicle inspection", "Government vehicle inspection", "amenity=vehicle_inspection");

            // Car-wash
            new poigroup("Car wash", "Car wash", "amenity=car_wash");

            // Bicycle-parking
            new poigroup("Parking-bicycle", "Bicycle parking", "amenity=bicycle_parking");

            // Bicycle-rental
            new poigroup("Rental-bicycle", "Bicycle-sharing/rental station", "amenity=bicycle_rental");

            // Bicycle-repair
            new poigroup("Bicycle repair station", "Bicycle repair station", "amenity=bicycle_repair_station");

            // Motorcycle-parking
            new poigroup("Parking-motorcycle", "Motorcycle parking", "amenity=motorcycle_parking");

            // Fuel
            new poigroup("Fuel", "Gas station or petrol station or similar", "amenity=fuel");

            // Charging-station
            new poigroup("Charging station.16", "Charging station", "amenity=charging_station");

            // Bus-station
            new poigroup("Amenity bus station", "Bus station", "amenity=bus_station");

            // Bus-stop
            new poigroup("Bus-stop", "Bus stop", "highway=bus_stop");

            // Taxi
            new poigroup("Taxi", "Taxi rank", "amenity=taxi");

            // Railway-station
            new poigroup("Rendering-railway-tram stop-mapnik.png.png", "Railway station, railway stop point or tram stop point", "railway=station, railway=halt, railway=tram_stop");

            // Subway-entrance
            new poigroup("Subway-entrance", "Subway entrance", "railway=subway_entrance");

            // Elevator
            new poigroup("Elevator", "Elevator", "highway=elevator");

            // Public-transport-tickets
            new poigroup("Public transport tickets", "A machine vending bus, tram, train... tickets", "amenity=vending_machine + vending=public_transport_tickets");

            // Aerodrome
            new poigroup("Aerodrome", "Airport", "aeroway=aerodrome");

            // Helipad
            new poigroup("Standard icon helipad", "Helipad", "aeroway=helipad");

            // Ferry-terminal
            new poigroup("Ferry-icon", "Ferry terminal", "amenity=ferry_terminal");

            #endregion ----------

            #region ---------- Road features
            // Eleven entries. Six use barrier= tags: Liftgate covers lift_gate and swing_gate, and
            // the entry named "Barrier" covers bollard and block. Oneway lists the two values yes
            // and -1. Level crossing writes its two railway= values with a bare comma, and Ford
            // lists ford=yes and ford=stepping_stones.
            new poigroup("Road features");

            // Traffic-signals
            new poigroup("OSB traffic signals", "Traffic lights", "highway=traffic_signals");

            // Mini-roundabout
            new poigroup("Highway mini roundabout", "Mini roundabout", "highway=mini_roundabout");

            // Oneway
            new poigroup("Oneway", "One-way", "oneway=yes, oneway=-1");

            // Gate
            new poigroup("Barrier gate", "Gate", "barrier=gate");

            // Cattle-grid
            new poigroup("Barrier cattle grid", "Cattle grid", "barrier=cattle_grid");

            // Stile
            new poigroup("Barrier stile", "Stile", "barrier=stile");

            // Liftgate
            new poigroup("Liftgate-7", "Boom barrier", "barrier=lift_gate, barrier=swing_gate");

            // Bollard
            new poigroup("Barrier", "Bollard or large block", "barrier=bollard, barrier=block");

            // Toll-gate
            new poigroup("Toll booth", "Tollbooth", "barrier=toll_booth");

            // Level-crossing
            new poigroup("Level crossing2", "Railroad crossing", "railway=level_crossing,railway=crossing");

            // Ford-stones
            new poigroup("Ford", "Ford", "ford=yes, ford=stepping_stones");

            #endregion ----------

            #region ---------- Nature
            // Seven entries. Six use natural=, and Waterfall uses waterway=waterfall. Cave filters
            // on natural=cave_entrance.
            new poigroup("Nature");

            // Peak
            new poigroup("Peak", "Peak, summit, etc.", "natural=peak");

            // Volcano
            new poigroup("Volcano", "Volcano", "natural=volcano");

            // Saddle
            new poigroup("Saddle", "Topographic saddle", "natural=saddle");

            // Cave
            new poigroup("Cave", "Cave entrance", "natural=cave_entrance");

            // Spring
            new poigroup("Spring", "Spring", "natural=spring");

            // Waterfall
            new poigroup("Waterfall", "Waterfall", "waterway=waterfall");

            // Tree
            new poigroup("Tree", "Tree", "natural=tree");

            #endregion ----------

            #region ---------- Governmental institutions
            // Five entries, each a single amenity= tag: townhall, police, prison, courthouse and
            // embassy. The police value matches the word police in the Police group of
            // OnlinePoisPoiSource.
            new poigroup("Governmental institutions");

            // Town-hall
            new poigroup("Town-hall", "Townhall", "amenity=townhall");

            // Police
            new poigroup("Police", "Police station", "amenity=police");

            // Prison
            new poigroup("Prison", "Prison", "amenity=prison");

            // Courthouse
            new poigroup("Courthouse", "Court house", "amenity=courthouse");

            // Embassy
            new poigroup("Embassy", "Embassy", "amenity=embassy");

            #endregion ----------

            #region ---------- Religious place
            // Nine entries on the religion key. The eight named religions come first. The last
            // entry, Place-of-worship, has religion=* and the description "Unspecified or other
            // religion". "Christian" is also the first argument of a wayside-cross entry under
            // Miscellaneous human artifacts, with a different filter.
            new poigroup("Religious place");

            // Christian
            new poigroup("Christian", "Christian (except Jehovah's Witnesses)", "religion=christian");

            // Jewish
            new poigroup("Jewish", "Jewish", "religion=jewish");

            // Muslim
            new poigroup("Muslim", "Muslim", "religion=muslim");

            // Taoist
            new poigroup("Taoist", "Taoist", "religion=taoist");

            // Hinduist
            new poigroup("Hinduist", "Hindu", "religion=hindu");

            // Buddhist
            new poigroup("Buddhist", "Buddhist", "religion=buddhist");

            // Shintoist
            new poigroup("Shintoist", "Shinto", "religion=shinto");

            // Sikhist
            new poigroup("Sikhist", "Sikh", "religion=sikh");

            // Place-of-worship
            new poigroup("Place-of-worship", "Unspecified or other religion", "religion=*");

            #endregion ----------

            #region ---------- Shops and services
            // The largest section. Every entry uses shop= except Marketplace, which uses
            // amenity=marketplace. Ten entries list two shop values as alternatives, such as
            // confectionery and pastry, or the two spellings jewelry and jewellery. The final
            // entry, Shop-other, uses shop=* with the description "Other or unspecified shop" and
            // comes after every specific shop= entry in this section.
            new poigroup("Shops and services");

            // Bakery
            new poigroup("Bakery", "Bakery", "shop=bakery");

            // Confectionery
            new poigroup("Confectionery", "Confectionery", "shop=confectionery, shop=pastry");

            // Deli
            new poigroup("Deli", "Shop selling delicatessen (gourmet foods)", "shop=deli");

            // Greengrocer
            new poigroup("Greengrocer", "Greengrocer or farm shop", "shop=greengrocer, shop=farm");

            // Tea
            new poigroup("Tea", "Tea shop", "shop=tea");

            // Coffee
            new poigroup("Coffee-osmcarto", "Coffee shop", "shop=coffee");

            // Seafood
            new poigroup("Seafood", "Shop selling fish and/or seafood", "shop=seafood");

            // Butcher
            new poigroup("Butcher", "Butcher", "shop=butcher");

            // Alcohol
            new poigroup("Alcohol", "Shop selling alcohol", "shop=alcohol, shop=wine");

            // Beverages
            new poigroup("Beverages", "Shop selling beverages", "shop=beverages");

            // Dairy
            new poigroup("Dairy", "Shop selling dairy products", "shop=dairy");

            // Ice-cream
            new poigroup("Shop ice cream", "Ice cream shop (for taking ice cream home)", "shop=ice_cream");

            // Convenience
            new poigroup("Convenience", "Convenience store", "shop=convenience");

            // Variety-store
            new poigroup("Variety store", "Variety store", "shop=variety_store");

            // Charity
            new poigroup("Charity", "Charity store", "shop=charity");

            // Second-hand
            new poigroup("Second hand", "A shop selling second hand goods", "shop=second_hand");

            // Supermarket
            new poigroup("Supermarket", "Supermarket", "shop=supermarket");

            // Department-store
            new poigroup("Department store", "Department store", "shop=department_store");

            // Marketplace
            new poigroup("Marketplace", "Marketplace", "amenity=marketplace");

            // Carto-book-store
            new poigroup("Books", "Book store", "shop=books");

            // Newsagent
            new poigroup("Newsagent", "Kiosk or newsstand", "shop=kiosk, shop=newsagent");

            // Stationery
            new poigroup("Stationery", "Stationery shop", "shop=stationery");

            // Copyshop
            new poigroup("Copyshop", "Copy shop", "shop=copyshop");

            // Clothes
            new poigroup("Clothes", "Clothes shop or fashion shop", "shop=clothes, shop=fashion");

            // Laundry
            new poigroup("Laundry", "Laundry shop or clothes dry cleaning service", "shop=laundry, shop=dry_cleaning");

            // Bag
            new poigroup("Bag", "Bag shop", "shop=bag");

            // Shoes
            new poigroup("Shoes", "Shoe store", "shop=shoes");

            // Optician
            new poigroup("Optician", "Optician", "shop=optician");

            // Jewellery
            new poigroup("Jewellery", "Jewellery", "shop=jewelry, shop=jewellery");

            // Florist
            new poigroup("Florist", "Florist", "shop=florist");

            // Garden-centre
            new poigroup("Garden centre", "Garden centre", "shop=garden_centre");

            // Gift
            new poigroup("Gift", "Gift or souvenier shop", "shop=gift");

            // Pet
            new poigroup("Pet", "Pet shop", "shop=pet");

            // Toys
            new poigroup("Toys", "Toy shop", "shop=toys");

            // Art
            new poigroup("Art", "Art shop", "shop=art");

            // Photo
            new poigroup("Photo", "Photo shop or photo studio", "shop=photo");

            // Musical-instrument
            new poigroup("Musical instrument", "Shop selling musical instruments", "shop=musical_instrument");

            // Music
            new poigroup("Shop music", "Shop selling recorded music", "shop=music");

            // Video
            new poigroup("Video", "Shop selling or renting videos/DVDs", "shop=video");

            // Video-games
            new poigroup("Video games", "Shop selling video games", "shop=video_games");

            // Furniture
            new poigroup("Furniture", "Furniture store", "shop=furniture");

            // Bed
            new poigroup("Bed", "Shop selling mattresses", "shop=bed");

            // Carpet
            new poigroup("Carpet", "Shop selling carpets", "shop=carpet");

            // Fabric
            new poigroup("Fabric", "Shop that sells fabric", "shop=fabric");

            // Interior-decoration
            new poigroup("Interior decoration", "Shop selling interior decorations", "shop=interior_decoration");

            // Houseware
            new poigroup("Houseware", "Shop selling houseware", "shop=houseware");

            // Electronics
            new poigroup("Electronics", "Shop selling consumer electronics", "shop=electronics");

            // Computer
            new poigroup("Computer", "Computer store", "shop=computer");

            // Mobile-phone
            new poigroup("Mobile-phone", "Shop selling mobile phones and accessories", "shop=mobile_phone");

            // Hifi
            new poigroup("Hifi", "Hi-fi store", "shop=hifi");

            // Doityourself
            new poigroup("Doityourself", "Do-It-Yourself store or hardware store", "shop=doityourself, shop=hardware");

            // Paint
            new poigroup("Paint", "Shop selling paints", "shop=paint");

            // Outdoor
            new poigroup("Outdoor", "Shop selling outdoor equipment", "shop=outdoor");

            // Sports
            new poigroup("Sports", "Sports equipment shop", "shop=sports");

            // Bicycle
            new poigroup("Bicycle", "Bicycle shop, retail,repair and/or rental", "shop=bicycle");

            // Shop-motorcycle
            new poigroup("Shop motorcycle", "Motorcycle shop", "shop=motorcycle");

            // Car-store
            new poigroup("Purple-car", "Car store", "shop=car");

            // Car-parts
            new poigroup("Car parts", "Car parts shop", "shop=car_parts");

            // Tyres
            new poigroup("Tyres", "Tyres shop", "shop=tyres");

            // Travel-agency
            new poigroup("Travel agency", "Travel agency", "shop=travel_agency");

            // Ticket
            new poigroup("Ticket", "A shop selling tickets for concerts, events, public transport", "shop=ticket");

            // Tobacco
            new poigroup("Tobacco", "Tobacco shop", "shop=tobacco");

            // Chemist
            new poigroup("Chemist", "Chemist", "shop=chemist");

            // Carto-hairdresser
            new poigroup("Hairdresser", "Hairdresser's and/or barber's", "shop=hairdresser");

            // Beauty
            new poigroup("Beauty", "Beauty services except hairdressing", "shop=beauty");

            // Perfumery
            new poigroup("Perfumery", "Cosmetics shop or perfumery", "shop=cosmetics, shop=perfumery");

            // Carto-bookmaker
            new poigroup("Bookmaker", "Bookmaker", "shop=bookmaker");

            // Trade
            new poigroup("Trade", "Wholesale", "shop=wholesale, shop=trade");

            // Shop
            new poigroup("Shop-other", "Other or unspecified shop", "shop=*");

            #endregion ----------

            #region ---------- Masts and towers
            // Twenty-one entries built around man_made=mast and man_made=tower: each plain tag
            // comes first, followed by entries that add tower:type or tower:construction after
            // '+'. "Tower lattice communication" adds both, which gives the only filter in the
            // list with two '+' parts. Tower observation joins two tower:type values with 'or'.
            // Communication tower uses a separate tag, man_made=communications_tower. The last two
            // entries repeat power=tower and power=pole from the Electricity section.
            new poigroup("Masts and towers");

            // Mast
            new poigroup("Mast general", "Mast in general", "man_made=mast");

            // Mast-communications
            new poigroup("Mast communications", "Mast with transmitters", "man_made=mast + tower:type=communication");

            // Mast-lighting
            new poigroup("Mast lighting", "Poles for lighting", "man_made=mast + tower:type=lighting");

            // Towers
            new poigroup("Tower freestanding", "Tower", "man_made=tower");

            // Towers
            new poigroup("Tower cantilever communication", "Communication towers", "man_made=tower + tower:type=communication");

            // Towers
            new poigroup("Tower lighting", "Towers for lighting", "man_made=tower + tower:type=lighting");

            // Towers
            new poigroup("Tower lattice", "The tower is constructed from steel lattice", "man_made=tower + tower:construction=lattice");

            // Towers
            new poigroup("Tower dish", "The 'communication tower' is a dish", "man_made=tower + tower:construction=dish");

            // Towers
            new poigroup("Tower dome", "The 'communication tower' is a dome", "man_made=tower + tower:construction=dome");

            // Towers
            new poigroup("Tower lattice communication", "Lattice communication towers", "man_made=tower + tower:type=communication + tower:construction=lattice");

            // Towers
            new poigroup("Communication tower", "A huge tower for transmitting radio applications", "man_made=communications_tower");

            // Lighthouse
            new poigroup("Lighthouse", "Lighthouse", "man_made=lighthouse");

            // Observation
            new poigroup("Tower observation", "Observation tower", "man_made=tower + tower:type=observation or tower:type=watchtower");

            // Defensive
            new poigroup("Tower defensive", "Fortified defensive tower", "man_made=tower + tower:type=defensive");

            // Bell-tower
            new poigroup("Tower bell tower", "Bell tower", "man_made=tower + tower:type=bell_tower");

            // Tower-cooling
            new poigroup("Tower cooling", "Cooling tower", "man_made=tower + tower:type=cooling");

            // Water-tower
            new poigroup("Water-tower", "Water tower", "man_made=water_tower");

            // Storage-tank
            new poigroup("Storage tank", "Storage tanks or silo", "man_made=storage_tank, man_made=silo");

            // Chimney
            new poigroup("Chimney", "Chimney", "man_made=chimney");

            // Tower-pylon
            new poigroup("Power tower", "Towers carrying high voltage electricity cables", "power=tower");

            // Power-pole
            new poigroup("Power tower small", "Masts carrying low voltage electricity cables", "power=pole");

            #endregion ----------

            #region ---------- Miscellaneous human artifacts

            // Six entries on mixed keys. The two telescope entries share man_made=telescope and
            // differ by telescope:type, optical or radio. Bunker uses military=bunker, and Column
            // uses advertising=column. This section's "Christian" entry reuses the name from
            // Religious place but filters on man_made=cross or historic=wayside_cross, so the name
            // alone does not identify one entry in the list.
            new poigroup("Miscellaneous human artifacts");

            // Windmill
            new poigroup("Windmill", "Windmill", "man_made=windmill");

            // Optical-telescope
            new poigroup("Telescope dome", "Optical telescope", "man_made=telescope + telescope:type=optical");

            // Radio-telescope
            new poigroup("Telescope dish", "Radio telescope", "man_made=telescope + telescope:type=radio");

            // Bunker
            new poigroup("Bunker-osmcarto", "Bunker", "military=bunker");

            // Christian
            new poigroup("Christian", "Wayside cross, summit cross or similar", "man_made=cross, historic=wayside_cross");

            // Advertising-column
            new poigroup("Column", "Advertising column", "advertising=column");

            #endregion ----------

            #region ---------- Places
            // Two entries end the list: place=town, and capital=*, which has '*' as its value. The
            // Places group in OnlinePoisPoiSource uses the prefix "place=", which the first filter
            // starts with but the second does not.
            new poigroup("Places");

            // Town
            new poigroup("Place", "Town", "place=town");

            // Capital
            new poigroup("Place-capital", "Capital", "capital=*");
            #endregion ----------

        }
    }
}
