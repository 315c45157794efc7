/*
 * Translates the English instruction texts and direction words of Itinero navigation into German
 * through the indexer. The key is lowercased first, so matching ignores case, and any unlisted
 * text comes back unchanged. A null key throws when ToLower is called.
 */
using System;

namespace Itinero.Navigation.Language
{
    public class GermanLanguageReference : ILanguageReference
    {
        public string this[string value]
        {
            get
            {
                switch (value.ToLower())
                {
                    case "north":
                        return "nördlich";
                    case "south":
                        return "südlich";
                    case "east":
                        return "östlich";
                    case "west":
                        return "westlich";
                    case "southwest":
                        return "südwestlich";
                    case "southeast":
                        return "südöstlich";
                    case "northwest":
                        return "nordwestlich";
                    case "northeast":
                        return "nordöstlich";

                    // Keys with {0} and {1} are format templates; the German texts keep the same
                    // placeholders so the caller can fill them after translation.
                    case "start {0}.":
                        // If {0} is filled with a translated direction such as nördlich, the er
                        // suffix gives nördlicher Richtung.
                        return "Starten Sie in {0}er Richtung.";
                    case "turn {0}.":
                        return "{0} abbiegen.";
                    case "turn {0} on {1}.":
                        return "{0} abbiegen auf {1}.";
                    // Turn words are capitalised because they open the turn templates; {0}
                    // abbiegen with Links gives Links abbiegen.
                    case "left":
                        return "Links";
                    case "sharpleft":
                        return "Scharf Links";
                    case "slightlyleft":
                        return "Halb Links";
                    case "right":
                        return "Rechts";
                    case "sharpright":
                        return "Scharf Rechts";
                    case "slightlyright":
                        return "Halb Rechts";
                    case "go {0} on {1}.":
                        return "{0} auf {1}.";
                    case "go {0}.":
                        return "{0}.";
                    case "straighton":
                        return "Geradeaus";
                    case "take the first exit at the next roundabout.":
                        return "Nehmen Sie die erste Ausfahrt aus dem Kreisverkehr.";
                    case "take the second exit at the next roundabout.":
                        return "Nehmen Sie die zweite Ausfahrt aus dem Kreisverkehr.";
                    case "take the third exit at the next roundabout.":
                        return "Nehmen Sie die dritte Ausfahrt aus dem Kreisverkehr.";
                    case "take the forth exit at the next roundabout.":
                        return "Nehmen Sie die vierte Ausfahrt aus dem Kreisverkehr.";
                    // This template has no ordinal suffix, so {0} is inserted exactly as the
                    // caller formats it.
                    case "take the {0}th exit at the next roundabout.":
                        return "Nehmen Sie die {0} Ausfahrt aus dem Kreisverkehr.";

                    case "arrived at destination.":
                        return "Sie haben das Ziel erreicht.";

                    // Returning the input lets unknown or already translated text pass through.
                    default:
                        return value;
                }
            }
        }
    }
}
