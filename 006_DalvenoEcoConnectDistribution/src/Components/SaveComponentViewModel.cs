/*
 * The save dialog's view model: a name (and, where asked, a description) for a schedule, list or
 * template. Typing the name of an existing entry selects that entry's id, so saving replaces it.
 */
using System.Collections.Generic;
using System.Linq;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect.Distribution.Components
{
    public class SaveComponentViewModel : NotifyPropertyChanged
    {
        private readonly Dictionary<long, string> _existingIdAndNames;
        private string _name;

        public SaveComponentViewModel(string name, string description, Dictionary<long, string> existingIdAndNames)
        {
            _existingIdAndNames = existingIdAndNames ?? new Dictionary<long, string>();
            Description = description;
            HasDescription = true;
            Name = name;
        }

        public SaveUiModel SaveUiModel { get; set; }

        public bool HasDescription { get; set; }

        public string Description { get; set; }

        public IEnumerable<string> ExistingNames => _existingIdAndNames.Values;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                var match = _existingIdAndNames.Where(e => e.Value?.Trim() == _name?.Trim()).ToList();
                Id = match.Any() ? match.First().Key : null;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Id));
                OnPropertyChanged(nameof(EnableOkButton));
            }
        }

        /// <summary>The id of the existing entry with this name, if any.</summary>
        public long? Id { get; private set; }

        public bool EnableOkButton => !string.IsNullOrWhiteSpace(_name);
    }
}
