/*
 * Edits a FrameTableDefinition. The origin offset and direction pass straight through to it, the
 * direction wrapped for a picker offering two values. Frame spacings are shown in an
 * ObservableCollection copied from the definition's list on first read, with a collection-changed
 * handler bound to that list. Add and Delete change only the observable collection, so whether the
 * definition sees them rests on that handler. Dispose detaches the handler.
 */
using Eto.Forms;
using GarroVan.Core.Data.Spec;
using GarroVan.PlugIn.XamlConverters;
using Rhino.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    public class FrameTableViewModel : ViewModel
    {
        private FrameTableDefinition def;

        public FrameTableViewModel(FrameTableDefinition def)
        {
            this.def = def;
        }

        public double OriginToZero { get => def.OriginToZero; set => def.OriginToZero = value; }


        /// <summary>
        /// Each read builds a new wrapper; the setter stores only the wrapped enum value.
        /// </summary>
        public EnumWrapper<FrameTableDirection> Direction
        {
            get => EnumWrapper<FrameTableDirection>.Create(def.Direction); 
            set => def.Direction = value.Value;
        }

        List<EnumWrapper<FrameTableDirection>>? directions;
        /// <summary>
        /// Built once; only AftToFore and ForeToAft are offered.
        /// </summary>
        public List<EnumWrapper<FrameTableDirection>> Directions
        {
            get
            {
                if (directions == null)
                {
                    directions = new List<EnumWrapper<FrameTableDirection>>();
                    directions.Add(EnumWrapper<FrameTableDirection>.Create(FrameTableDirection.AftToFore));
                    directions.Add(EnumWrapper<FrameTableDirection>.Create(FrameTableDirection.ForeToAft));
                }

                return directions;
            }
        }

        /// <summary>
        /// Set together with the collection on first read of FrameSpacing; stays null if that
        /// property was never read.
        /// </summary>
        NotifyCollectionChangedEventHandler handler;
        private ObservableCollection<FrameSpacing> frameSpacing;

        public ObservableCollection<FrameSpacing> FrameSpacing
        {
            get
            {
                if(frameSpacing== null)
                {
                    // The copy is taken once, so later changes made to def.FrameSpacing elsewhere
                    // do not appear here.
                    frameSpacing = new ObservableCollection<FrameSpacing>(def.FrameSpacing);
                    handler = frameSpacing.BindCollectionChangedHandler(def.FrameSpacing);
                }
                return frameSpacing;
            }
        }

        RelayCommand? add;
        public RelayCommand Add
        {
            get
            {
                if(add== null)
                {
                    add = new RelayCommand(() =>
                    {
                        // Appends a spacing with default values.
                        FrameSpacing.Add(new FrameSpacing());
                    });
                }

                return add;
            }
        }

        RelayCommand<FrameSpacing>? delete;
        public RelayCommand<FrameSpacing> Delete
        {
            get
            {
                if (delete == null)
                {
                    delete = new RelayCommand<FrameSpacing>((fs) =>
                    {
                        // Removing an item that is not in the collection does nothing.
                        FrameSpacing.Remove(fs);
                    });
                }

                return delete;
            }
        }

        public string UnitText => LoadStationRhinoPlugIn.GetUnitName();

        public string UnitStringFormat => LoadStationRhinoPlugIn.GetFormatStringForUnit("F3");

        public void Dispose()
        {
            if (handler != null)
            {
                // The handler is non-null only once the collection exists, so this read does not
                // create a new collection.
                FrameSpacing.RemoveCollectionChangedHandler(handler);
            }
        }
    }
}
