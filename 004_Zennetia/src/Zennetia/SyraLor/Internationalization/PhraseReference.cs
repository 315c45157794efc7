/*
 * Bundles a phrase with its type string and an arbitrary context object.
 */
using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Internationalization
{
    public struct PhraseReference
    {
        public string Type;
        public string Phrase;
        public object Context;
    }
}
