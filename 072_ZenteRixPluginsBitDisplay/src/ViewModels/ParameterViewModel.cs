/*
 * Keeps the bit display for one parameter in step with its configuration and view options. All
 * configured bits live in bitViewModels in configuration order, while Bits is the displayed list.
 * Inactive bits appear there as null placeholders at their own index, or are left out when
 * HideInactiveBits is set, and the list is padded with nulls or trimmed to Size. Each method that
 * reshapes Bits first undoes the in-place reversal, edits in configuration order, then reverses
 * again, so ReverseBitOrder only flips the final order. Colour follows the composite session whose
 * key matches the controller model and is refreshed on the session service's colour event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.BitDisplay.Models;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Navigation;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Core.Presentation;
using System;
using ZenteRix.Api;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
    internal sealed class ParameterViewModel : DisposableWrapperViewModel<IParameterController>
    {
        private readonly INavigationService navigationService;
        private readonly ISessionService sessionService;

        /// <summary>
        /// Every bit built from the configuration, active or not, in configuration order. Its
        /// indexes match Bits positions whenever inactive bits are shown and the list is not
        /// reversed.
        /// </summary>
        private List<BitViewModel> bitViewModels;
        // Attached View properties
        private bool hideInactiveBits;
        private int minOnTimeSeconds;
        private bool reverseBitOrder;
        private bool showTellTaleBoxes;
        /// <summary>
        /// Zero until the first UpdateBits, which then takes the displayed bit count as the size.
        /// </summary>
        private int size;

        public ParameterViewModel(
            INavigationService navigationService,
            ISessionService sessionService,
            bool hideInactiveBits,
            bool reverseBitOrder,
            ParameterConfiguration parameterConfiguration,
            IParameterController parameterController)
            : base(parameterController)
        {
            this.navigationService = navigationService;
            this.sessionService = sessionService;

            this.hideInactiveBits = hideInactiveBits;
            // UpdateBits runs before reverseBitOrder is assigned, so its reversal steps do nothing
            // here; the single TryReverseBits below applies the saved order once.
            UpdateBits(parameterConfiguration);
            this.reverseBitOrder = reverseBitOrder;

            this.sessionService.CompositeSessionColorChanged += CompositeSessionControllerColorChanged;
            TryReverseBits();

            this.Model.SampleMode = SampleMode.Last;
        }

        public DeferredNotificationObservableCollection<BitViewModel> Bits { get; private set; }

        internal IReadOnlyList<BitViewModel> BitViewModels { get { return this.bitViewModels; } }

        public Color Colour
        {
            get
            {
                // Searches the composite sessions of every container for the one whose key matches
                // the model; with no match the default Color value is returned.
                var compositeSessionController = sessionService.CompositeSessionContainerControllers
                    .SelectMany(s => s.CompositeSessions)
                    .FirstOrDefault(s => s.Key == Model.CompositeSessionKey);

                if (compositeSessionController is null)
                    return new Color();

                return compositeSessionController.Color.ToMediaColor();
            }
        }

        public bool HideInactiveBits
        {
            get { return this.hideInactiveBits; }
            set
            {
                // Only a real change reshapes Bits, so assigning the current value leaves the list
                // untouched.
                if (this.hideInactiveBits != value)
                {
                    this.hideInactiveBits = value;
                    UpdateBitsWithHideInactiveBits();
                }
            }
        }

        public int MinOnTimeSeconds
        {
            get { return minOnTimeSeconds; }
            set
            {
                if (minOnTimeSeconds != value)
                {
                    minOnTimeSeconds = value;
                    // Pushed to every bit view model, including inactive ones, so a bit that later
                    // becomes active already carries the setting.
                    UpdateBitsWithMinOnTimeSeconds(value);
                }
            }
        }

        public bool ReverseBitOrder
        {
            get { return this.reverseBitOrder; }
            set
            {
                if (this.reverseBitOrder != value)
                {
                    this.reverseBitOrder = value;
                    UpdateBitsWithReverseBitOrder();
                }
            }
        }

        public bool ShowTellTaleBoxes
        {
            get { return showTellTaleBoxes; }
            set
            {
                if (showTellTaleBoxes != value)
                {
                    showTellTaleBoxes = value;
                    UpdateBitsWithShowTellTaleBoxes(value);
                }
            }
        }

        public int Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;
                    UpdateBitsWithSize();
                }
            }
        }

        protected override void OnDisposeManagedResources()
        {
            // Detaches the handler attached in the constructor, so the session service no longer
            // holds this view model.
            sessionService.CompositeSessionColorChanged -= CompositeSessionControllerColorChanged;
        }

        internal void UpdateBit(int index, bool value)
        {
            // The index counts over all configured bits, not displayed slots, so hiding, reversal
            // and Size do not shift it.
            var bit = this.BitViewModels[index];

            // Do not go through bits without configuration.
            if (bit.Model.Active)
                bit.UpdateState(value);
        }

        internal void UpdateBits(ParameterConfiguration bitConfiguration)
        {
            // Each call discards the previous bit view models and builds a new Bits collection.
            // CreateBitViewModel adds every configured bit to the fresh list, while the query
            // drops inactive bits when hiding and maps them to null otherwise.
            bitViewModels = new List<BitViewModel>();

            Bits = new DeferredNotificationObservableCollection<BitViewModel>(bitConfiguration.BitConfig
                .Select(CreateBitViewModel)
                .Where(vm => vm.Model.Active || !HideInactiveBits)
                .Select(vm => vm.Model.Active ? vm : null));

            TryReverseBits();

            // Example: with size still 0 and 8 bits shown, size becomes 8 and nothing changes;
            // with size 12, four null slots are appended; with size 4, the last four entries are
            // removed.
            if (size != Bits.Count)
            {
                if (size == 0)
                {
                    // Empty configuration means maximum bits.
                    size = Bits.Count;
                }

                UpdateBitsWithSize();
            }
        }

        internal void UpdateConfiguration()
        {
            // Each bit rereads its configuration first, so CheckActiveChanged sees the new Active
            // flags.
            foreach (var vm in this.bitViewModels)
            {
                vm.UpdateConfiguration();
            }

            CheckActiveChanged();
        }

        private void AddNullBits(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Bits.Add(null);
            }
        }

        private void CheckActiveChanged()
        {
            // Undo the reversal so that positions follow configuration order while inserting and
            // replacing.
            if (ReverseBitOrder)
            {
                UpdateBitsWithReverseBitOrder();
            }

            // A bit has changed when it is displayed but no longer active, or active but not
            // displayed; null placeholders never match a bit.
            var bitVmsThatHaveChanged = this.bitViewModels
                .Where(b =>
                {
                    var isDisplayed = this.Bits.Contains(b);
                    return (isDisplayed && !b.Model.Active) || (!isDisplayed && b.Model.Active);
                })
                .ToList();

            var count = bitVmsThatHaveChanged.Count;
            for (int x = 0; x < count; x++)
            {
                var bitThatHasChanged = bitVmsThatHaveChanged[x];
                if (bitThatHasChanged.Model.Active)
                {
                    if (HideInactiveBits)
                    {
                        // Inserts before the first displayed bit with a higher BitNumber, or at
                        // the end if there is none, so a list ascending by bit number stays
                        // ascending.
                        int i = 0;
                        var itemCount = this.Bits.Count;
                        for (; i < itemCount; i++)
                        {
                            if (this.Bits[i].Model.BitNumber > bitThatHasChanged.Model.BitNumber)
                            {
                                break;
                            }
                        }
                        this.Bits.Insert(i, bitThatHasChanged);
                    }
                    else
                    {
                        // Replace the value that was null with our bitViewModel.
                        UpdateBitOnIndex(bitThatHasChanged, bitThatHasChanged);
                    }
                }
                else
                {
                    // The bit has to be made inactive.
                    if (HideInactiveBits)
                    {
                        this.Bits.Remove(bitThatHasChanged);
                    }
                    else
                    {
                        // Replace the value with null.
                        UpdateBitOnIndex(bitThatHasChanged, null);
                    }
                }
            }

            // Restore the reversed order once the edits are done.
            if (ReverseBitOrder)
            {
                UpdateBitsWithReverseBitOrder();
            }
        }

        private void CompositeSessionControllerColorChanged(object sender, CompositeSessionControllerEventArgs compositeSessionControllerEventArgs)
        {
            // Only re-raises Colour; the getter looks the colour up again.
            OnPropertyChanged(nameof(Colour));
        }

        private BitViewModel CreateBitViewModel(BitConfiguration bitConfiguration)
        {
            // New bits take the current tell-tale and minimum on-time settings.
            var bitViewModel = new BitViewModel(bitConfiguration, this.navigationService)
            {
                ShowTellTaleBoxes = ShowTellTaleBoxes,
                MinOnTimeSeconds = MinOnTimeSeconds
            };

            this.bitViewModels.Add(bitViewModel);

            return bitViewModel;
        }

        private void TryReverseBits()
        {
            if (ReverseBitOrder)
                UpdateBitsWithReverseBitOrder();
        }

        private void UpdateBitOnIndex(BitViewModel itemToFIndex, BitViewModel newValue)
        {
            // The slot is the bit's index in bitViewModels, which is valid because Bits follows
            // configuration order while inactive bits are shown. A bit beyond a trimmed Size has
            // no slot and is skipped.
            var index = this.bitViewModels.IndexOf(itemToFIndex);
            if (index >= Bits.Count)
            {
                return;
            }

            Bits[index] = newValue;
        }

        private void UpdateBitsWithHideInactiveBits()
        {
            TryReverseBits();

            if (HideInactiveBits)
            {
                while (Bits.Remove(null)) ;
            }
            else
            {
                var bitCount = this.BitViewModels.Count;
                // Rebuilds the placeholders from the active-only list. Example: bits A, B
                // (inactive) and C with Bits [A, C]: at i 1 a null is inserted, giving [A, null,
                // C]. Indexes past the end are appended.
                for (int i = 0; i < bitCount; i++)
                {
                    var vm = this.bitViewModels[i];
                    if (i >= Bits.Count)
                    {
                        Bits.Add(vm.Model.Active ? vm : null);
                    }
                    else if (!vm.Model.Active)
                    {
                        Bits.Insert(i, null);
                    }
                }

                // Pads or trims to Size at the end, as UpdateBitsWithSize does.
                if (Size > bitCount)
                {
                    AddNullBits(Size - bitCount);
                }
                else
                {
                    while (Bits.Count > Size)
                    {
                        Bits.RemoveAt(Bits.Count - 1);
                    }
                }
            }

            TryReverseBits();
        }

        private void UpdateBitsWithMinOnTimeSeconds(int minOnTimeSeconds)
        {
            foreach (var vm in this.BitViewModels)
            {
                vm.MinOnTimeSeconds = minOnTimeSeconds;
            }
        }

        private void UpdateBitsWithReverseBitOrder()
        {
            // Swaps ends toward the middle, so applying it twice restores the order. Example: five
            // entries give half 2, index 0 swaps with 4 and 1 with 3, and index 2 stays.
            var half = Bits.Count / 2;

            for (var i = 0; i < half; i++)
            {
                var oppositeIndex = Bits.Count - (i + 1);
                var temp = Bits[i];

                Bits[i] = Bits[oppositeIndex];
                Bits[oppositeIndex] = temp;
            }
        }

        private void UpdateBitsWithShowTellTaleBoxes(bool showTellTaleBoxes)
        {
            foreach (var vm in this.BitViewModels)
            {
                vm.ShowTellTaleBoxes = showTellTaleBoxes;
            }
        }

        private void UpdateBitsWithSize()
        {
            TryReverseBits();

            // Size is only applied while inactive bits are shown; a hidden list keeps just the
            // active bits.
            if (!HideInactiveBits)
            {
                var bitCount = Bits.Count;
                if (bitCount < Size)
                {
                    AddNullBits(Size - bitCount);
                }
                else if (bitCount > Size)
                {
                    // Trimming from the end of configuration order, before the final reversal,
                    // means the reversed view loses entries from its start.
                    for (int i = bitCount - 1; i >= Size; i--)
                    {
                        Bits.RemoveAt(i);
                    }
                }
            }

            TryReverseBits();
        }
    }
}
