/*
 * Instruction variant whose primary target street name is filled in and localized for speech. The
 * getter takes the base name, falls back to the last link's address name, then reverse geocodes
 * the event location and swaps in a localized name when one matches.
 */
using System;
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Navigation.Announcements
{
    [Unobfuscated]
    class TTSXmlInstruction : XmlInstruction
    {
        public TTSXmlInstruction(PhraseFormatter ga) : base(ga) { }

        public TTSXmlInstruction(XmlInstruction clone) : base(clone) {}

        /// <summary>
        /// Copies through the copy constructor so the clone stays a TTSXmlInstruction.
        /// </summary>
        public override Instruction Clone()
        {
            TTSXmlInstruction copy = new TTSXmlInstruction(this);
            return copy;
        }

        internal override string PrimaryTargetStreet
        {
            get
            {
                string street = base.PrimaryTargetStreet;

                // The fallback to the last link's address applies unless both the first and last
                // links are off-street.
                if (!Dir.Dir.FirstLink.OffStreet || !Dir.Dir.LastLink.OffStreet)
                {
                    if (String.IsNullOrEmpty(street))
                    {
                        street = Dir.Dir.LastLink.Address.PrimaryNameWithNumber;
                    }
                }

                // The chosen street name is passed to the reverse geocode as a name hint.
                GeoCodeFull geocode = GeoCoder.ReverseGeoCodeFull(new ReverseGeoCodeArgs(Event.Location) { LastNames = new[] { street } });

                if (geocode != null)
                {
                    if (geocode.StreetLink.Street.NameInformation.Length > 0)
                    {
                        SimpleRepository repository = SimpleRepository.GetRepositoryForFile(geocode.StreetLink.Street.FeatureInfo.file);

                        foreach (NameInformation nameInfo in geocode.StreetLink.Street.NameInformation)
                        {
                            // Exact, case-sensitive match on the full name. The first match's
                            // localized name for the geocoded country is returned; otherwise the
                            // name stays as it was.
                            if (nameInfo.HasDetail && nameInfo.FullName.Equals(street, StringComparison.InvariantCulture))
                            {
                                street = repository.GetLocalizedName(nameInfo, geocode.Address.Country);

                                return street;
                            }
                        }
                    }
                }

                return street;
            }
        }
    }
}
