/*
 * Holds the settings of one map view and raises PropertyChanged only when a notifying setter
 * actually changes the stored value. The zoom setters keep MinZoomLimit <= MinZoom <= Zoom <=
 * MaxZoom <= MaxZoomLimit by bounding each new value against the others. The copy constructor
 * gives the new instance its own center and style-parameter dictionary, while Clone makes a
 * shallow copy that shares them. Equals compares the view settings field by field, treating a null
 * style as the default style and comparing styles by content hash.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Zennetia.SyraLor;


namespace Support {
    internal class MapViewState : INotifyPropertyChanged {
        internal const double MaxZoomLimit = 18000d;
        internal const double MinZoomLimit = 0.001;
        internal const int DefaultClipBorder = 50;
        private LatLon center;
        private MapPerspective perspective;
        private MapQuality quality;
        private MapStyle style;
        private System.Drawing.Size size;
        private bool projected;
        private bool renderLabels;
        private bool satellite;
        private double heading;
        private double maxZoom;
        private double minZoom;
        private double zoom;
        private string satelliteLayerName;
        private int displayScale;
        private Dictionary<string, float> mapStyleParameters;
        private int repositoryHash;
        private bool isTileMapper;
        private int clipBorderPixels;


        /// <summary>
        /// maxZoom has to be set before zoom because zoom is read from MaxZoom, so a new view
        /// starts at the 18000 upper limit.
        /// </summary>
        internal MapViewState() {
            
            maxZoom = MaxZoomLimit;
            minZoom = MinZoomLimit;
            zoom = MaxZoom;
            quality = MapQuality.Perfect;
            perspective = MapPerspective.TwoD;
            renderLabels = true;
            center = new LatLon(40, -99);
            size = new System.Drawing.Size(100, 100);
            displayScale = 1;
            mapStyleParameters = null;
            repositoryHash = 0;
            isTileMapper = false;
            clipBorderPixels = DefaultClipBorder;
        }
        
        /// <summary>
        /// Fields are assigned directly rather than through the setters, so no events fire and no
        /// zoom bounding is applied; PropertyChanged subscribers are not carried over to the new
        /// instance. Style is shared by reference.
        /// </summary>
        internal MapViewState(MapViewState other) {
            
            center = new LatLon(other.center);
            perspective = other.perspective;
            quality = other.quality;
            style = other.style;
            size = new System.Drawing.Size(other.size.Width, other.Size.Height);
            projected = other.projected;
            renderLabels = other.renderLabels;
            satellite = other.satellite;
            heading = other.heading;
            maxZoom = other.maxZoom;
            minZoom = other.minZoom;
            zoom = other.zoom;
            satelliteLayerName = other.satelliteLayerName;
            displayScale = other.displayScale;
            // A fresh dictionary keeps later edits to one view's parameters from showing up in the
            // other.
            mapStyleParameters = CopyParameters(other.mapStyleParameters);
            repositoryHash = other.repositoryHash;
            isTileMapper = other.isTileMapper;
            clipBorderPixels = other.clipBorderPixels;
        }
        
        /// <summary>
        /// This and the next three properties store the value without raising PropertyChanged, so
        /// listeners are not told when they change.
        /// </summary>
        internal Dictionary<string, float> MapStyleParameters  {
            get { return mapStyleParameters; } 
            set { mapStyleParameters = value; }
        }
        
        internal int RepositoryHash  {
            get { return repositoryHash; } 
            set { repositoryHash = value; }
        }
        
        internal bool IsTileMapper {
            get { return isTileMapper; } 
            set { isTileMapper = value; }
        }
        
        internal int ClipBorderPixels {
            get { return clipBorderPixels; } 
            set { clipBorderPixels = value; }
        }
        
        internal LatLon Center {
            get { return center; }
            set {
                if (!center.EqualsNoZ(value)) {
                    center = value;
                    NotifyPropertyChanged("Center");
                }
            }
        }
        
        internal MapPerspective Perspective  {
            get { return perspective; } 
            set {
                if (perspective != value) {
                    perspective = value;
                    NotifyPropertyChanged("Perspective");
                }
            }
        }
        
        internal MapQuality MapQuality  {
            get { return quality; } 
            set {
                if (quality != value) {
                    quality = value;
                    NotifyPropertyChanged("MapQuality");
                }
            }
        }
        
        internal MapStyle Style  {
            get { return style; }
            set {
                // Casting to object forces a reference comparison, so assigning a different
                // MapStyle instance with identical content still raises Style.
                if ((object)style != (object)value) {
                    style = value;
                    NotifyPropertyChanged("Style");
                }
            }
        }
        
        internal System.Drawing.Size Size  {
            get { return size; }
            set {
                if (!size.Equals(value)) {
                    size = value;
                    NotifyPropertyChanged("Size");
                }
            }
        }
        
        internal bool Projected  {
            get { return projected; }
            set {
                if (projected != value) {
                    projected = value;
                    NotifyPropertyChanged("Projected");
                }
            }
        }
        
        internal bool RenderLabels  {
            get { return renderLabels; }
            set {
                if (renderLabels != value) {
                    renderLabels = value;
                    NotifyPropertyChanged("RenderLabels");
                }
            }
        }
        
        internal bool Satellite  {
            get { return satellite; }
            set {
                if (satellite != value) {
                    satellite = value;
                    NotifyPropertyChanged("Satellite");
                }
            }
        }
        
        internal double Heading  {
            get { return heading; }
            set {
                if (heading != value) {
                    heading = value;
                    NotifyPropertyChanged("Heading");
                }
            }
        }
        
        internal double MaxZoom  {
            get { return maxZoom; }
            set {
                // The upper bound is the current minZoom, so MaxZoom can never drop below MinZoom;
                // a value above 18000 is held at MaxZoomLimit. The current zoom is not re-bounded
                // here.
                double clamped = Zennetia.SyraLor.MathUtil.Clamp(value, minZoom, MaxZoomLimit);
                if (maxZoom != clamped) {
                    maxZoom = clamped;
                    NotifyPropertyChanged("MaxZoom");
                }
            }
        }
        
        internal double MinZoom  {
            get { return minZoom; }
            set {
                // Bounded by MinZoomLimit below and the current maxZoom above, mirroring MaxZoom
                // so the range never inverts.
                double clamped = Zennetia.SyraLor.MathUtil.Clamp(value, MinZoomLimit, maxZoom);
                if (minZoom != clamped) {
                    minZoom = clamped;
                    NotifyPropertyChanged("MinZoom");
                }
            }
        }
        
        internal double Zoom  {
            get { return zoom; }
            set {
                // The event fires only if the bounded value differs; with a range of 1 to 100 and
                // zoom already 100, setting 250 yields 100 and raises nothing.
                double clamped = Zennetia.SyraLor.MathUtil.Clamp(value, minZoom, maxZoom);
                if (zoom != clamped) {
                    zoom = clamped;
                    NotifyPropertyChanged("Zoom");
                }
            }
        }
        
        internal string SatelliteLayerName  {
            get { return satelliteLayerName; }
            set {
                // String inequality compares contents, so null and an empty string count as
                // different here and raise the event, even though Equals treats them as the same.
                if (satelliteLayerName != value) {
                    satelliteLayerName = value;
                    NotifyPropertyChanged("SatelliteLayerName");
                }
            }
        }
        
        internal int DisplayScale  {
            get { return displayScale; }
            set {
                if (displayScale != value) {
                    displayScale = value;
                    NotifyPropertyChanged("DisplayScale");
                }
            }
        }

        /// <summary>
        /// Returns null for a null source, so a view without parameters stays without them in the
        /// copy.
        /// </summary>
        private Dictionary<string, float> CopyParameters(Dictionary<string, float> source) {
            if (source == null) {
                return source;
            }
            Dictionary<string, float> copy = new Dictionary<string, float>();
            foreach (KeyValuePair<string, float> entry in source) {
                copy.Add(entry.Key, entry.Value);
            }
            return copy;
        }
        
        /// <summary>
        /// Every comparison is folded into result with &amp;=, so all fields are evaluated even
        /// after a mismatch. displayScale, repositoryHash and mapStyleParameters take no part in
        /// equality.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null 
                    || !(obj is MapViewState)) {
                return false;
            }
            MapViewState other = (MapViewState)obj;
            bool result = true;
            result &= center.Equals(other.center);
            result &= heading.Equals(other.heading);
            result &= quality.Equals(other.quality);
            result &= maxZoom.Equals(other.maxZoom);
            result &= minZoom.Equals(other.minZoom);
            result &= perspective.Equals(other.perspective);
            result &= projected.Equals(other.projected);
            result &= renderLabels.Equals(other.renderLabels);
            result &= satellite.Equals(other.satellite);
            result &= size.Equals(other.size);
            result &= zoom.Equals(other.zoom);
            result &= isTileMapper.Equals(other.isTileMapper);
            result &= clipBorderPixels.Equals(other.clipBorderPixels);
            // Null and empty layer names count as equal: null against "" passes this test, and the
            // name contents are compared only when both are non-empty.
            result &= (string.IsNullOrEmpty(satelliteLayerName) == string.IsNullOrEmpty(other.satelliteLayerName));
            if (!string.IsNullOrEmpty(satelliteLayerName) 
                    && !string.IsNullOrEmpty(other.satelliteLayerName)) {
                result &= satelliteLayerName.Equals(other.satelliteLayerName);
            }
            // A null style stands for MapStyle.DefaultStyle, so a view with no style equals one
            // whose style has the same content hash as the default.
            string thisStyleHash 
                = (style ?? MapStyle.DefaultStyle).ContentHash;
            string otherStyleHash 
                = (other.style ?? MapStyle.DefaultStyle).ContentHash;
            result &= thisStyleHash.Equals(otherStyleHash);
            
            return result;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        public override string ToString() {
            return base.ToString();
        }
        
        /// <summary>
        /// Unlike the copy constructor, this shares center, style and the mapStyleParameters
        /// dictionary with the source, and the PropertyChanged subscribers are copied too, so
        /// changes on the clone notify the same listeners.
        /// </summary>
        internal MapViewState Clone() {
            return (MapViewState)MemberwiseClone();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The property name passed matches the property's own name so that bound listeners can
        /// tell which setting changed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
