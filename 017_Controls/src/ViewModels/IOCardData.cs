using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    /// <summary>
    /// One kind of IO card in the IO card dialog and how many of it the device holds.
    /// </summary>
    public class IOCardData : PropertyChangedBase
    {
        private int _count;

        public IOCardData(KnownProcessingObjectTypes cardType, string cardName)
        {
            CardType = cardType;
            CardName = cardName;
        }

        public event EventHandler CardCountChanged;

        public KnownProcessingObjectTypes CardType { get; private set; }

        public string CardName { get; private set; }

        public int Count
        {
            get { return _count; }
            set
            {
                if (_count == value)
                    return;

                _count = value;
                NotifyOfPropertyChange(() => Count);
                CardCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public delegate void CustomCardConfigUpdatedHandler(string cardName, KnownProcessingObjectTypes? previousSelectedCard,
                                                        KnownProcessingObjectTypes? newSelectedCard);

    /// <summary>
    /// One card slot of the custom configuration: the card chosen for it (none when empty) from
    /// the dialog's card kinds.
    /// </summary>
    public class CustomIOCardData : PropertyChangedBase
    {
        private KnownProcessingObjectTypes? _selectedCard;

        public CustomIOCardData(string name, int slot, KnownProcessingObjectTypes? selectedCard, List<IOCardData> cardTypes)
        {
            Name = name;
            _selectedCard = selectedCard;
            CardTypes = cardTypes;
        }

        public event CustomCardConfigUpdatedHandler CustomCardConfigUpdated;

        public string Name { get; private set; }

        public List<IOCardData> CardTypes { get; private set; }

        /// <summary>Choosing another card tells the dialog the previous and the new choice.</summary>
        public KnownProcessingObjectTypes? SelectedCard
        {
            get { return _selectedCard; }
            set
            {
                if (_selectedCard == value)
                    return;

                var previous = _selectedCard;
                SetSelectedCardNoEvents(value);
                UpdateCardSelection();
                CustomCardConfigUpdated?.Invoke(Name, previous, value);
            }
        }

        /// <summary>Sets the card without telling anyone; UpdateCardSelection announces it later.</summary>
        public void SetSelectedCardNoEvents(KnownProcessingObjectTypes? card)
        {
            _selectedCard = card;
        }

        /// <summary>Shows the card set by SetSelectedCardNoEvents.</summary>
        public void UpdateCardSelection()
        {
            NotifyOfPropertyChange(() => SelectedCard);
        }
    }
}
