/*
 * Drives the I/O card setup dialog, which holds the same choice in two forms: CardData gives a
 * count for each card type, and CustomCardData gives the type in each numbered slot. In standard
 * mode a count change rebuilds the slot assignments in factory order through
 * ChangeCustomConfigToFactoryStandard. In custom mode a slot change adjusts the counts through
 * customCard_SelectionChanged. Leaving custom mode first checks whether the slots already fit a
 * factory layout and asks for confirmation if they do not. OK records the slot types, in slot
 * order, as the resulting configuration before closing, and the event handlers are detached when
 * the screen closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Foundation.Extensions;
using Utilities;
using TELTANEX.VALRIBEX.Storage;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Controls.ViewModels
{
    public class IOCardDialogViewModel : Caliburn.Micro.Screen, IDeviceIOCardSettings
    {
        #region Private Fields

        private string _detailText;
        private string _detailTitle;
        private readonly IStateMachine _stateMachine;
        private readonly bool _canLaunchDevice;
        private bool _isInCustomMode;
        /// <summary>
        /// Two Input slots then two Output slots; used to derive the starting counts when no
        /// configuration is passed, and mirrored by the four default slots built in SetupCardInfo.
        /// </summary>
        public static List<KnownProcessingObjectTypes?> DEFAULT_CONFIG = new List<KnownProcessingObjectTypes?>
            {
                KnownProcessingObjectTypes.Input,
                KnownProcessingObjectTypes.Input,
                KnownProcessingObjectTypes.Output,
                KnownProcessingObjectTypes.Output
            };
        private object _selectedObject;

        #endregion

        #region c'tor

        /// <summary>
        /// config is optional; when it is null, both the counts and the slots start from the
        /// default four-slot layout.
        /// </summary>
        public IOCardDialogViewModel(List<IOCardData> cardTypes, bool canLaunchDevice,
                                            IStateMachine stateMachine, IIOCardConfiguration config = null)
        {
            DisplayName = "Card Setup";
            _stateMachine = stateMachine;
            _canLaunchDevice = canLaunchDevice;
            CardData = new ObservableCollection<IOCardData>();
            CustomCardData = new ObservableCollection<CustomIOCardData>();
            SetupCardInfo(cardTypes, config);
        }

        private void SetupCardInfo(List<IOCardData> cardTypes, IIOCardConfiguration config)
        {
            // With a null cardTypes no counts are set and CardData stays empty, but slots are
            // still created below.
            if (cardTypes != null)
            {
                foreach (var card in cardTypes)
                {
                    CardData.Add(card);
                    card.CardCountChanged += OnCardCountChanged;
                    // Each type's count is how often that type appears in the slot list; with the
                    // default list, Input gets 2, Output gets 2 and every other type gets 0.
                    List<KnownProcessingObjectTypes?> configList = config == null
                                                                    ? DEFAULT_CONFIG
                                                                    : new List<KnownProcessingObjectTypes?>
                                                                        (config.Types);
                    List<KnownProcessingObjectTypes?> cardFound = configList.FindAll(delegate(KnownProcessingObjectTypes? o)
                    {
                        return o == card.CardType;
                    });

                    card.Count = cardFound.Count;
                }
            }

            if(config != null)
            {
                for (int i = 0; i < config.Types.Count; ++i)
                {
                    // Slots are lettered by adding the index to 65, so index 0 becomes "Card A"
                    // and index 2 "Card C"; the slot's type comes from the same index of
                    // config.Types.
                    CustomCardData.Add(new CustomIOCardData("Card " + Convert.ToChar(65 + i), i, config.Types[i], cardTypes));
                }
            }
            else
            {
                CustomCardData.Add(new CustomIOCardData("Card A", 0, KnownProcessingObjectTypes.Input, cardTypes));
                CustomCardData.Add(new CustomIOCardData("Card B", 1, KnownProcessingObjectTypes.Input, cardTypes));
                CustomCardData.Add(new CustomIOCardData("Card C", 2, KnownProcessingObjectTypes.Output, cardTypes));
                CustomCardData.Add(new CustomIOCardData("Card D", 3, KnownProcessingObjectTypes.Output, cardTypes));
            }

            // Every slot, whether default or from config, reports its changes to
            // customCard_SelectionChanged.
            foreach (CustomIOCardData customCard in CustomCardData)
            {
                customCard.CustomCardConfigUpdated += customCard_SelectionChanged;
            }
        }

        #endregion

        #region Public Fields

        public string Name { get; set; }
        public ObservableCollection<IOCardData> CardData { get; private set; }
        public ObservableCollection<CustomIOCardData> CustomCardData { get; private set; }

        public object SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                NotifyOfPropertyChange(() => SelectedObject);
            }
        }

        public bool IsInCustomMode
        {
            get { return _isInCustomMode; }
            set
            {
                // Only leaving custom mode is guarded: a layout that fails
                // CustomConfigFitsFactoryStandard would be overwritten by the rebuild below, so
                // the user is asked first.
                if (!value && !CustomConfigFitsFactoryStandard())
                {
                    Answer answer = new Dialog<Answer>(DialogType.OkCancel, Answer.Cancel, TeltaNexApplication.AppName,
                                                       "The current card configuration is not a standard factory configuration." +
                                                       "\nIf you continue, the card configuration will be changed to match a" +
                                                       "\nstandard factory configuration." +
                                                       "\n\nDo you wish to continue?", Answer.Ok).GivenResponse;

                    // On Cancel the field stays unchanged, and the notification makes the bound
                    // control read the old value back.
                    if(answer == Answer.Cancel)
                    {
                        NotifyOfPropertyChange(() => IsInCustomMode);
                        return;
                    }
                }

                _isInCustomMode = value;
                DetailText = string.Empty;
                DetailTitle = string.Empty;
                SelectedObject = null;
                NotifyOfPropertyChange(() => IsInCustomMode);
                NotifyOfPropertyChange(() => PageText);
                // When entering custom mode this does nothing, because IsInCustomMode is now true;
                // when leaving it, the slots are rebuilt from the counts.
                ChangeCustomConfigToFactoryStandard();
            }
        }

        public bool IsValidConfiguration
        {
            // The limit of four applies to the total count across all types; for example, counts
            // of 2, 1 and 2 give 5, which makes the configuration invalid.
            get { return NumberOfSelectedCards <= 4; }
        }

        public bool CanAcceptAndLaunchDevice
        {
            get
            {
                // Launch needs a valid total, a state machine not in the SoundwebLondon.None mode,
                // permission to add or remove devices, and the flag passed to the constructor.
                return IsValidConfiguration && !_stateMachine.IsInMode(SoundwebLondon.None) && IsDeviceAccessEnabled && _canLaunchDevice; 
            }
        }

        public bool IsDeviceAccessEnabled
        {
            get
            {
                ISession session = AccessControlProvider.Manager.CurrentSessionAccessor;
                // With no current session, access is treated as allowed.
                return session == null || session.IsAllowedGuiFunction(GuiFunctionIndexes.AddRemoveDevices);
            }
        }

        public int NumberOfSelectedCards
        {
            get
            {
                // Recomputed on every read, so OnCardCountChanged has to raise its change
                // notification explicitly.
                int numberOfCards = 0;
                foreach (IOCardData item in CardData)
                {
                    numberOfCards += item.Count;
                }
                return numberOfCards;
            }
        }

        public bool Successful { get; private set; }

        public bool LaunchDevice { get; set; }

        public IIOCardConfiguration CardConfiguration { get; private set; }


        public string DetailTitle
        {
            get { return _detailTitle; }
            set
            {
                if (value != _detailTitle)
                {
                    _detailTitle = value;
                    NotifyOfPropertyChange(() => DetailTitle);
                }
            }
        }

        public string DetailText
        {
            get { return _detailText; }
            set
            {
                if (value != _detailText)
                {
                    _detailText = value;
                    NotifyOfPropertyChange(() => DetailText);
                }
            }
        }

        public string PageText
        {
            get
            {
                if (IsInCustomMode)
                {
                    return "Custom I/O card configuration. Select I/O cards in each of the card slots. Warning: this may not correspond to the configuration you receive.";
                }
                else
                {
                    return "Standard I/O card configuration. Select 4 I/O cards. The cards will be populated in I/O card slots according to Standard factory configurations.";
                }
            }
        }

        #endregion

        #region Methods
        public void ShowHelp()
        {
            Help.ShowHelp(null, TeltaNexApplication.HelpNameSpace);
        }

        public void OnOKClicked(object source, EventArgs e)
        {
            StoreData();
            TryClose();
        }

        public void OnOKAndLaunchClicked(object source, EventArgs e)
        {
            // LaunchDevice is set before TryClose so that the caller sees both it and the stored
            // configuration once the dialog has closed.
            StoreData();
            LaunchDevice = true;
            TryClose();
        }

        private void StoreData()
        {
            Successful = true;
            // Slot order is kept and empty slots stay as null entries, so the configuration has
            // one entry per slot.
            List<KnownProcessingObjectTypes?> cardSlots = new List<KnownProcessingObjectTypes?>();
            CustomCardData.ForEach(o => cardSlots.Add(o.SelectedCard));
            CardConfiguration = new IOCardConfiguration(cardSlots);
        }

        public void OnCancelClicked(object source, EventArgs e)
        {
            // CardConfiguration is not cleared here, so it keeps whatever StoreData last set,
            // which is null if StoreData never ran.
            Successful = false;
            TryClose();
        }

        public void OnSelectedCellsChanged(object source, SelectedCellsChangedEventArgs e)
        {
            // Only the first newly selected cell counts; an empty selection, or an item of neither
            // type, clears the detail pane.
            if(e.AddedCells.Count > 0)
            {
                if(e.AddedCells[0].Item != null)
                {
                    var item = e.AddedCells[0].Item as IOCardData;
                    if(item != null)
                    {
                        DetailTitle = item.CardName;
                        // The card name is repeated with an "s" appended; for example, a name "X"
                        // yields "Select the number of Xs. Use the X to remove all Xs."
                        DetailText = string.Format("Select the number of {0}s. Use the X to remove all {0}s.", DetailTitle);
                        return;
                    }

                    var custItem = e.AddedCells[0].Item as CustomIOCardData;
                    if(custItem != null)
                    {
                        DetailTitle = custItem.Name;
                        DetailText = string.Empty;
                        return;

                    }
                }
            }
            DetailTitle = string.Empty;
            DetailText = string.Empty;
        }

        private void OnCardCountChanged(object sender, EventArgs e)
        {
            // These three properties are derived from the counts, so each is notified explicitly
            // before the slots are rebuilt.
            NotifyOfPropertyChange(() => NumberOfSelectedCards);
            NotifyOfPropertyChange(() => IsValidConfiguration);
            NotifyOfPropertyChange(() => CanAcceptAndLaunchDevice);
            ChangeCustomConfigToFactoryStandard();
        }

        #region Custom Card Config

        private void ChangeCustomConfigToFactoryStandard()
        {
            // Does nothing in custom mode or when the total exceeds four, so counts never
            // overwrite hand-picked slots.
            if(IsValidConfiguration && !IsInCustomMode)
            {
                // Input-side types are Input, SwitcherOutput, InformationInput, VoSInput and
                // AtmInput, and output-side types are Output and SwitcherInput; any other type is
                // left out of the slots.
                List<KnownProcessingObjectTypes> inputCards = new List<KnownProcessingObjectTypes>();
                List<KnownProcessingObjectTypes> outputCards = new List<KnownProcessingObjectTypes>();
                foreach(IOCardData card in CardData)
                {
                    if(card.CardType == KnownProcessingObjectTypes.Input ||
                        card.CardType == KnownProcessingObjectTypes.SwitcherOutput ||
                        card.CardType == KnownProcessingObjectTypes.InformationInput ||
                        card.CardType == KnownProcessingObjectTypes.VoSInput ||
                        card.CardType == KnownProcessingObjectTypes.AtmInput)
                    {
                        // Switcher types are appended while the others are inserted at the front,
                        // so within each side the plain cards come before the switcher cards.
                        if (card.CardType == KnownProcessingObjectTypes.SwitcherOutput)
                        {
                            for (int i = 0; i < card.Count; ++i)
                            {
                                inputCards.Add(card.CardType);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < card.Count; ++i)
                            {
                                inputCards.Insert(0, card.CardType);
                            }
                        }
                    }
                    else if (card.CardType == KnownProcessingObjectTypes.Output ||
                              card.CardType == KnownProcessingObjectTypes.SwitcherInput)
                    
                    {
                        if (card.CardType == KnownProcessingObjectTypes.SwitcherInput)
                        {
                            for (int i = 0; i < card.Count; ++i)
                            {
                                outputCards.Add(card.CardType);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < card.Count; ++i)
                            {
                                outputCards.Insert(0, card.CardType);
                            }
                        }
                    }

                }

                // Input-side cards come first, then output-side cards.
                List<KnownProcessingObjectTypes> cards = new List<KnownProcessingObjectTypes>(inputCards);
                cards.AddRange(outputCards);

                // Slots are filled from the last one backward with cards taken from the last one
                // backward, so cards sit in the highest slots and any leading slots stay empty.
                // For example, four slots with the cards Input, Output, Output give A empty, B
                // Input, C Output and D Output. If there are more cards than slots, the first
                // cards are left out.
                int cardIndex = cards.Count - 1;
                for (int i = CustomCardData.Count - 1; i > -1; --i)
                {
                    if (cardIndex > -1)
                    {
                        CustomCardData[i].SetSelectedCardNoEvents(cards[cardIndex]);
                        cardIndex--;
                    }
                    else
                    {
                        CustomCardData[i].SetSelectedCardNoEvents(null);
                    }
                }
                
                // UpdateCardSelection is called on each slot only after all of them have been
                // assigned.
                CustomCardData.ForEach(o => o.UpdateCardSelection());
            }
        }

        /// <summary>
        /// Checks that the slots read, in order, as leading empty slots, then input cards, then the
        /// rest, with no plain Input after a SwitcherOutput and no Output after a SwitcherInput.
        /// For example, empty, Input, SwitcherOutput, Output passes, while Input, empty, Output,
        /// Output fails at the empty slot. An empty slot list passes.
        /// </summary>
        public bool CustomConfigFitsFactoryStandard()
        {
            bool outputCards = false;
            
            for (int i = 0; i < CustomCardData.Count; ++i)
            {
                CustomIOCardData card = CustomCardData[i];

                // Only Input and SwitcherOutput count as the input side here; any other selected
                // type, InformationInput included, counts as the output side.
                bool isManagedInput = card.SelectedCard == KnownProcessingObjectTypes.SwitcherOutput || card.SelectedCard == KnownProcessingObjectTypes.Input;
                if (outputCards && isManagedInput)
                {
                    return false;
                }
                else if(!isManagedInput && card.SelectedCard != null)
                {
                    outputCards = true;
                }
                // Once a slot holds a card, no later slot may be empty.
                if ((i > 0 && card.SelectedCard == null && CustomCardData[i - 1].SelectedCard != null) || //if this isn't the first card slot and no card is selected and the previous slot had a card
                    (i < CustomCardData.Count - 2 && !(card is CustomIOCardData) && CustomCardData[i + 1] is CustomIOCardData))
                {
                    return false;
                }
                if(card.SelectedCard == KnownProcessingObjectTypes.SwitcherOutput)
                {
                    // All the rest of the card slots must NOT be Input for the config to be a factory standard
                    for (int j = i + 1; j < CustomCardData.Count; ++j)
                    {
                        if(CustomCardData[j].SelectedCard == KnownProcessingObjectTypes.Input)
                        {
                            return false;
                        }
                    }
                }
                else if(card.SelectedCard == KnownProcessingObjectTypes.SwitcherInput)
                {
                    // All the rest of the card slots must NOT be Output for the config to be a factory standard
                    for (int j = i + 1; j < CustomCardData.Count; ++j)
                    {
                        if (CustomCardData[j].SelectedCard == KnownProcessingObjectTypes.Output)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private void customCard_SelectionChanged(string cardName, KnownProcessingObjectTypes? previousSelectedCard, KnownProcessingObjectTypes? newSelectedCard)
        {
            // Moves one unit of count from the old type to the new one; for example, a slot
            // changed from Input to Output takes Input from 2 to 1 and Output from 2 to 3. When
            // the counts already match the slots, nothing is changed.
            if (!CustomAndStandardConfigsAreEqual())
            {
                foreach (IOCardData card in CardData)
                {
                    if (previousSelectedCard.HasValue && card.CardType.Equals(previousSelectedCard))
                    {
                        card.Count -= 1;
                    }
                    else if (newSelectedCard.HasValue && card.CardType.Equals(newSelectedCard))
                    {
                        card.Count += 1;
                    }
                }
            }
        }

        private bool CustomAndStandardConfigsAreEqual()
        {
            // For each card type, the number of slots holding that type must equal its count; slot
            // types with no CardData entry are not checked, and an empty CardData yields true.
            foreach (IOCardData item in CardData)
            {
                int count = 0;
                foreach (CustomIOCardData custItem in CustomCardData)
                {
                    if (custItem.SelectedCard == item.CardType)
                    {
                        count++;
                    }
                }

                if (item.Count != count)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
        #endregion


        #region Overrides

        protected override void OnDeactivate(bool close)
        {
            // Handlers are removed only when closing, so a deactivation without closing keeps the
            // two views in step.
            if (close)
            {
                for (int i = 0; i < CardData.Count; ++i)
                {
                    CardData[i].CardCountChanged -= OnCardCountChanged;
                }

                foreach (CustomIOCardData customCard in CustomCardData)
                {
                    customCard.CustomCardConfigUpdated -= customCard_SelectionChanged;
                }
            }

            base.OnDeactivate(close);
            
        }
        #endregion

    }
}
