/*
 * Holds DSC instrument settings: an autosampler flag, an integer Data value, minimum and maximum
 * run counts, and six float thresholds. Each public setter stores its value and raises
 * PropertyChanged with the property's name. ReadFromBinary and WriteToBinary store these values
 * after the base class's data, in one fixed order: serialize version, autosampler flag, Data, the
 * six thresholds, then maximum runs before minimum runs. Clone builds a new instance and fills it
 * through CopyFrom, which assigns fields directly so that no change notifications fire.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.IO;
using CalroVex.CommonComponents.General;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryDsc.Annotations;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentMercuryDSC
{
    public class DSCInstrumentSettings : InstrumentItemBase, IMercuryInstrumentSettings
    {
        /// <summary>
        /// Defaults to true for a new instance until a binary read or CopyFrom replaces it.
        /// </summary>
        private bool _autoSamplerEnabled = true;
        /// <summary>
        /// Written ahead of the settings values; ReadFromBinary replaces it with the stored number.
        /// </summary>
        private int _serializeVersion = 1;

        /// <summary>
        /// Defaults to 7 for new instances.
        /// </summary>
        private int _data = 7;
        /// <summary>
        /// The run counts default to 4 and 16.
        /// </summary>
        private int _minMfgStabilizeRuns = 4;
        private int _maxMfgStabilizationRuns = 16;
        /// <summary>
        /// All six thresholds default to 10.
        /// </summary>
        private float _mfgStabilizationThresholdDeltaTnVLowIso = 10;
        private float _mfgStabilizationThresholdDeltaTnVRamp = 10;
        private float _mfgStabilizationThresholdDeltaTnVHighIso = 10;
        private float _mfgStabilizationThresholdDeltaT0nVLowIso = 10;
        private float _mfgStabilizationThresholdDeltaT0nVRamp = 10;
        private float _mfgStabilizationThresholdDeltaT0nVHighIso = 10;

        /// <summary>
        /// The setter notifies even when the assigned value equals the current one.
        /// </summary>
        public bool AutoSamplerEnabled
        {
            get { return _autoSamplerEnabled; }
            set
            {
                _autoSamplerEnabled = value;
                OnPropertyChanged("AutoSamplerEnabled");
            }
        }

        public int Data
        {
            get { return _data; }
            set
            {
                _data = value;
                OnPropertyChanged("Data");
            }
        }


        public int MinMfgStabilizeRuns
        {
            get { return _minMfgStabilizeRuns; }
            set
            {
                _minMfgStabilizeRuns = value;
                OnPropertyChanged("MinMfgStabilizeRuns");
            }
        }
        public int MaxMfgStabilizationRuns
        {
            get { return _maxMfgStabilizationRuns; }
            set
            {
                _maxMfgStabilizationRuns = value;
                OnPropertyChanged("MaxMfgStabilizationRuns");
            }
        }

        public float MfgStabilizationThresholdDeltaTnVLowIso
        {
            get { return _mfgStabilizationThresholdDeltaTnVLowIso; }

            set
            {
                _mfgStabilizationThresholdDeltaTnVLowIso = value;
                OnPropertyChanged("MfgStabilizationThresholdDeltaTnVLowIso");
            }
        }

        public float MfgStabilizationThresholdDeltaTnVRamp
        {
            get { return _mfgStabilizationThresholdDeltaTnVRamp; }

            set
            {
                _mfgStabilizationThresholdDeltaTnVRamp = value;
                OnPropertyChanged("MfgStabilizationThresholdDeltaTnVRamp");
            }
        }

        public float MfgStabilizationThresholdDeltaTnVHighIso
        {
            get { return _mfgStabilizationThresholdDeltaTnVHighIso; }

            set
            {
                _mfgStabilizationThresholdDeltaTnVHighIso = value;
                OnPropertyChanged("MfgStabilizationThresholdDeltaTnVHighIso");
            }
        }

        public float MfgStabilizationThresholdDeltaT0nVLowIso
        {
            get { return _mfgStabilizationThresholdDeltaT0nVLowIso; }
            set
            {
                _mfgStabilizationThresholdDeltaT0nVLowIso = value;
                OnPropertyChanged("MfgStabilizationThresholdDeltaT0nVLowIso");
            }
        }
        public float MfgStabilizationThresholdDeltaT0nVRamp
        {
            get { return _mfgStabilizationThresholdDeltaT0nVRamp; }
            set
            {
                _mfgStabilizationThresholdDeltaT0nVRamp = value;
                OnPropertyChanged("MfgStabilizationThresholdDeltaT0nVRamp");
            }
        }
        public float MfgStabilizationThresholdDeltaT0nVHighIso
        {
            get { return _mfgStabilizationThresholdDeltaT0nVHighIso; }
            set
            {
                _mfgStabilizationThresholdDeltaT0nVHighIso = value;
                OnPropertyChanged("MfgStabilizationThresholdDeltaT0nVHighIso");
            }
        }

        /// <summary>
        /// Values are read in exactly the order WriteToBinary writes them. A field added at a
        /// different position in either method shifts every later value onto the wrong bytes.
        /// </summary>
        public override void ReadFromBinary(BinaryReader reader, int instrumentVersion)
        {
            base.ReadFromBinary(reader, instrumentVersion);

            _serializeVersion = reader.ReadInt32();
            // Only this value goes through its property and so raises PropertyChanged; the other
            // fields are set directly without notification.
            AutoSamplerEnabled = reader.ReadBoolean();
            _data = reader.ReadInt32();

            // Each ReadSingle consumes four bytes, matching the float Write calls in
            // WriteToBinary.
            _mfgStabilizationThresholdDeltaTnVLowIso = reader.ReadSingle();
            _mfgStabilizationThresholdDeltaTnVRamp = reader.ReadSingle();
            _mfgStabilizationThresholdDeltaTnVHighIso = reader.ReadSingle();

            _mfgStabilizationThresholdDeltaT0nVLowIso = reader.ReadSingle();
            _mfgStabilizationThresholdDeltaT0nVRamp = reader.ReadSingle();
            _mfgStabilizationThresholdDeltaT0nVHighIso = reader.ReadSingle();

            // The maximum comes before the minimum here and in WriteToBinary; swapping one side
            // alone would exchange the two counts.
            _maxMfgStabilizationRuns = reader.ReadInt32();
            _minMfgStabilizeRuns = reader.ReadInt32();
        }

        /// <summary>
        /// The instrumentVersion argument is passed only to the base class and does not change this
        /// class's layout.
        /// </summary>
        public override void WriteToBinary(BinaryWriter writer, int instrumentVersion)
        {
            base.WriteToBinary(writer, instrumentVersion);

            writer.Write(_serializeVersion);
            writer.Write(AutoSamplerEnabled);
            // The Data getter returns _data unchanged, so this writes the same value that
            // ReadFromBinary puts back into _data.
            writer.Write(Data);


            writer.Write(_mfgStabilizationThresholdDeltaTnVLowIso);
            writer.Write(_mfgStabilizationThresholdDeltaTnVRamp);
            writer.Write(_mfgStabilizationThresholdDeltaTnVHighIso);
            writer.Write(_mfgStabilizationThresholdDeltaT0nVLowIso);
            writer.Write(_mfgStabilizationThresholdDeltaT0nVRamp);
            writer.Write(_mfgStabilizationThresholdDeltaT0nVHighIso);
            
            writer.Write(_maxMfgStabilizationRuns);
            writer.Write(_minMfgStabilizeRuns);
        }

        public override object Clone()
        {
            // The new instance starts with field defaults, which CopyFrom then overwrites.
            var clone = new DSCInstrumentSettings();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// The base class copies first. Then o and its cast result are checked before any value is
        /// read from src.
        /// </summary>
        public override void CopyFrom(object o)
        {
            base.CopyFrom(o);

            CheckParameter.ForNull(o, null);
            var src = o as DSCInstrumentSettings;

            CheckParameter.ForAsFailure(src, null);

            // The fields are set directly, so copying raises no PropertyChanged on this instance.
            _autoSamplerEnabled = src.AutoSamplerEnabled;
            _data = src.Data;

            _mfgStabilizationThresholdDeltaTnVLowIso = src.MfgStabilizationThresholdDeltaTnVLowIso;
            _mfgStabilizationThresholdDeltaTnVRamp = src.MfgStabilizationThresholdDeltaTnVRamp;
            _mfgStabilizationThresholdDeltaTnVHighIso = src.MfgStabilizationThresholdDeltaTnVHighIso;
            _mfgStabilizationThresholdDeltaT0nVLowIso = src.MfgStabilizationThresholdDeltaT0nVLowIso;
            _mfgStabilizationThresholdDeltaT0nVRamp = src.MfgStabilizationThresholdDeltaT0nVRamp;
            _mfgStabilizationThresholdDeltaT0nVHighIso = src.MfgStabilizationThresholdDeltaT0nVHighIso;
            _maxMfgStabilizationRuns = src.MaxMfgStabilizationRuns;
            _minMfgStabilizeRuns = src.MinMfgStabilizeRuns;

            
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the PropertyChanged event...
        /// </summary>
        /// <param name="propertyName"></param>
        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler into a local variable means the null check and the call use the
            // same delegate, even if a subscriber detaches in between.
            var evt = PropertyChanged;
            if (evt != null)
            {
                evt(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged Members
    }
}
