/*
 * Stream save and load contract with a settable format version.
 */
using System;
using System.IO;

namespace Support
{
    interface IStreamSerializer
    {
        void Save(Stream stream);

        void Load(Stream stream);

        int Version { get; set; }
    }
}
