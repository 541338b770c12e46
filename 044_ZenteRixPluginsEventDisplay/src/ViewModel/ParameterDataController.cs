/*
 * Holds the formatted value of one parameter at one event's time, for one cell of the event table.
 * On construction it checks its inputs and subscribes to the DataResultChanged event of the
 * column's current ParameterController. Each time that event fires, it looks up the sample at or
 * before the event time and writes it to Value. Disposing it removes the handler. The column must
 * already have a ParameterController, or the subscription fails.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    public class ParameterDataController : ViewModelBase
    {
        /// <summary>
        /// Added to the event time so the Previous-sample lookup also includes a sample at the event
        /// timestamp, e.g. an event at 1000 ns searches back from 1001 ns.
        /// </summary>
        public const int PreviousSampleForwardTimeOffset = 1;

        private readonly EventDataViewModel eventData;
        private readonly ParameterColumnViewModel parameterColumnViewModel;

        private string value;

        /// <summary>
        /// The input checks run before the subscription, because SubscribeToEvents dereferences the
        /// column view model.
        /// </summary>
        public ParameterDataController(ParameterColumnViewModel parameterColumnViewModel,
                                       EventDataViewModel eventData)
        {
            this.parameterColumnViewModel = parameterColumnViewModel;
            this.eventData = eventData;

            ValidateInput();

            SubscribeToEvents();
        }

        public string Value
        {
            get => value;
            // The setter raises PropertyChanged on every assignment, even when the text is
            // unchanged.
            set
            {
                this.value = value;
                NotifyPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Reads the latest sample at or before the event time and formats it through the
        /// controller. The finally block always writes Value. An unavailable controller, a failed
        /// lookup or a thrown exception therefore leaves the cell as an empty string, and the
        /// exception still propagates.
        /// </summary>
        public void UpdateSampleData()
        {
            IParameterController parameterController = parameterColumnViewModel.ParameterController;
            long updatedTime = eventData.TimeInNS + PreviousSampleForwardTimeOffset;

            var updatedValue = string.Empty;

            try
            {
                if (!parameterController.IsAvailable)
                {
                    return;
                }

                if (parameterController.TryGetSampleDataValue(SampleDirection.Previous,
                                                              updatedTime,
                                                              false,
                                                              out double sampleDataValue))
                {
                    updatedValue = parameterController.FormatValue(sampleDataValue);
                }
            }
            finally
            {
                Value = updatedValue;
            }
        }

        /// <summary>
        /// The handler must be removed, or the parameter controller keeps a reference to this
        /// object through its DataResultChanged event.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();

            //Release all subscribed event handlers
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Recomputes Value whenever the parameter's data result changes, for example after new
        /// samples load.
        /// </summary>
        private void HandleDataResultChanged(object sender,
                                             EventArgs e)
        {
            UpdateSampleData();
        }

        private void SubscribeToEvents()
        {
            parameterColumnViewModel.ParameterController.DataResultChanged += HandleDataResultChanged;
        }

        private void UnsubscribeFromEvents()
        {
            parameterColumnViewModel.ParameterController.DataResultChanged -= HandleDataResultChanged;
        }

        private void ValidateInput()
        {
            if (parameterColumnViewModel is null)
            {
                throw new ArgumentNullException("ParameterColumnViewModel cannot be null");
            }

            if (eventData is null)
            {
                throw new ArgumentNullException("Event Data cannot be null");
            }
        }
    }
}
