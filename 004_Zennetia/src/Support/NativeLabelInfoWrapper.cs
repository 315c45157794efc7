/*
 * Wraps a pointer to a native label info struct and picks an ISuggestionStore adapter for it,
 * chosen by the struct's label type. Name, Points and LatLonPoints go straight through that
 * adapter to native memory, with no copy or cache kept here. Only the pointer is stored, so the
 * native struct must stay alive for as long as the wrapper is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Zennetia.SyraLor;
using Zennetia.SyraLor.ImageUtils;
using Zennetia.SyraLor.Mapping;

namespace Support
{
    class NativeLabelInfoWrapper
    {
        LabelType m_type;
        ISuggestionStore m_exposer;
        unsafe GBMarshalHelper.NativeLabelInfo* m_label;

        public unsafe  NativeLabelInfoWrapper(GBMarshalHelper.NativeLabelInfo* label)
        {
            m_label = label;
            // The type is read once here; later changes to the native labelType do not switch the
            // adapter.
            m_type = label->labelType;
            switch (m_type)
            {
                case LabelType.Poly:
                    m_exposer = new PolyLabelWrapper(label->polyLabel);
                    break;
                case LabelType.Line:
                    m_exposer = new LineLabelWrapper(label->lineLabel);
                    break;
                case LabelType.Point:
                    m_exposer = new PointLabelAdapter(label->pointLabel);
                    break;
                // Any type other than Poly, Line or Point throws, so a constructed wrapper always
                // has an adapter.
                default:
                    throw new Exception("UnexpectedLabelType");
            }
        }

        /// <summary>
        /// Get the native label info wrapped by this object
        /// </summary>
        /// <param name="pointer">not used</param>
        /// <returns>the wrapped native label info</returns>
        public unsafe GBMarshalHelper.NativeLabelInfo* GetNativeInfo(IntPtr pointer)
        {
            return m_label;
        }

        public string Name
        {
            get
            {
                return m_exposer.GetLabel();
            }
        }

        public List<IntPoint> Points
        {
            // For point labels, reading returns a fresh list copied from native memory, so
            // changing that list does nothing until it is assigned back.
            set { m_exposer.SetSuggestions(value); }
            get { return m_exposer.GetSuggestions(); }
        }

        public List<LatLon> LatLonPoints
        {
            set { m_exposer.SetLocations(value); }
            // For point labels, the getter returns null until a map location has been set.
            get { return m_exposer.GetLocations(); }
        }

    }
}
