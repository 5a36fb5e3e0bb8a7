/*
 * Holds the display settings for one measurement trace (name, color, line thickness, offset and
 * inversion) and raises change notifications through Caliburn.Micro's PropertyChangedBase. Each
 * setter stores and notifies only when the new value differs. Offset and IsInverted also record in
 * LastOperationDone which of them changed last, and Clone produces a plain MeasurementInfo copy.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System.Windows.Media;

namespace Measurement
{
    public class MeasurementInfo : PropertyChangedBase, IMeasurementInfo
    {
        #region Fields
        private string _name;
        private Color _color;
        private int _lineThickness;
        private float _dbOffset;
        private bool? _isInverted;
        #endregion

        #region Properties
        public string GroupName { get; set; }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        /// <summary>
        /// Set only by the Offset and IsInverted setters in this class; changes to the other
        /// properties leave it as it is.
        /// </summary>
        public LastOperation LastOperationDone { get; set; }

        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    NotifyOfPropertyChange(() => Color);
                }
            }
        }

        /// <summary>
        /// Recomputed from Color on every read rather than stored, so it has no backing field and
        /// no change notification of its own.
        /// </summary>
        public System.Drawing.Color DrawableColor
        {
            get
            {
                return General.ToDrawingColor(Color);
            }
        }

        public int GraphLineThickness
        {
            get { return _lineThickness; }
            set
            {
                if (_lineThickness != value)
                {
                    _lineThickness = value;
                    NotifyOfPropertyChange(() => GraphLineThickness);
                }
            }
        }

        public float Offset
        {
            get { return _dbOffset; }
            set
            {
                if (_dbOffset != value)
                {
                    this._dbOffset = value;
                    this.LastOperationDone = LastOperation.Offset;
                    NotifyOfPropertyChange(() => Offset);
                }
            }
        }

        public bool? IsInverted
        {
            get { return _isInverted; }
            set
            {
                if (_isInverted != value)
                {
                    _isInverted = value;
                    LastOperationDone = LastOperation.IsInverted;
                    NotifyOfPropertyChange(() => IsInverted);
                }
            }
        }
        #endregion

        /// <summary>
        /// Always returns a base MeasurementInfo, even for a subclass, and Name is read through the
        /// virtual getter. Initializer assignments run in the order listed. Setting IsInverted and
        /// Offset can overwrite LastOperationDone, and the final assignment restores the source's
        /// value.
        /// </summary>
        public IMeasurementInfo Clone()
        {
            return new MeasurementInfo()
            {
                Color = this.Color,
                GraphLineThickness = this.GraphLineThickness,
                IsInverted = this.IsInverted,
                Name = this.Name,
                Offset = this.Offset,
                LastOperationDone = this.LastOperationDone
            };
        }
    }
}
