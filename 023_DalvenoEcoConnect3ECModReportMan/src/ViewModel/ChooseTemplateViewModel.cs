/*
 * Lets the user pick a report template by name. The constructor loads every template id and name
 * once, and the published and draft check boxes replace Names with a subset of that data. The
 * keyword narrows the list through a filter on its default collection view. Choosing a name maps
 * it back to its id and enables the OK button.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Dalveno.EcoConnect3.ECModReportManager.Report;
using Dalveno.EcoConnect3.ECModReportManager.Model;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel;

public class ChooseTemplateViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// Template id to display name. Names double as lookup keys in SelectedName, where
    /// SingleOrDefault throws if two ids share a name.
    /// </summary>
    private readonly Dictionary<long, string> _nameWithId;
    private string _selectedName;
    private List<string> _names;
    private string _inputKeyword;
    private ICollectionView _nameFilter;
    private bool _includedPublished;
    private bool _includedDraft;

    public ChooseTemplateViewModel()
    {
        var adapter = ReportServiceAdaptor.GetInstance();
        // Waits synchronously on the service call, so the list is filled before construction
        // returns.
        _nameWithId = Task.Run(() => adapter.GetTemplateIdAndNameWithStatus(ReportTempleteStatus.None)).Result;

        //Names will refresh when check the check boxes.
        Names = _nameWithId.Values.ToList();

        // Set through the fields, not the properties, so RefreshNames does not run; both true
        // matches the unfiltered list set above.
        _includedDraft = true;
        _includedPublished = true;
    }

    public List<string> Names
    {
        get
        {
            return _names;
        }

        set
        {
            if (_names == value)
            {
                return;
            }
            _names = value;
            OnPropertyChanged("Names");

            // Each new list gets its own default view, so the keyword filter is reattached every
            // time Names is replaced.
            _nameFilter = CollectionViewSource.GetDefaultView(Names);
            _nameFilter.Filter = CustomFilter;
        }
    }

    public bool IncludedPublished
    {
        get { return _includedPublished; }
        set
        {
            if (_includedPublished == value)
            {
                return;
            }
            _includedPublished = value;
            OnPropertyChanged("IncludedPublished");
            RefreshNames();
        }
    }

    public bool IncludedDraft
    {
        get { return _includedDraft; }
        set
        {
            if (_includedDraft == value)
            {
                return;
            }
            _includedDraft = value;
            OnPropertyChanged("IncludedDraft");
            RefreshNames();
        }
    }


    public string SelectedName
    {
        get
        {
            return _selectedName;
        }

        set
        {
            if (_selectedName == value)
            {
                return;
            }

            _selectedName = value;
            // With no matching name, the default pair is returned, so SelectedId becomes 0.
            SelectedId = _nameWithId.SingleOrDefault(v => v.Value == _selectedName).Key;

            EnableOkButton = !string.IsNullOrEmpty(_selectedName);

            OnPropertyChanged("SelectedName");
            // SelectedId and EnableOkButton raise no notifications of their own, so they are
            // announced here.
            OnPropertyChanged("SelectedId");
            OnPropertyChanged("EnableOkButton");
        }
    }

    public long SelectedId { get; set; }

    public string InputKeyword
    {
        get
        {
            return _inputKeyword;
        }

        set
        {
            if (_inputKeyword == value)
            {
                return;
            }

            _inputKeyword = value;
            OnPropertyChanged("InputKeyword");
            _nameFilter.Refresh();
        }
    }

    public bool EnableOkButton { get; set; }

    /// <summary>
    /// This is a case-insensitive substring match, so the keyword "rep" keeps "Monthly Report (P)".
    /// A blank keyword or a non-string item is always kept.
    /// </summary>
    private bool CustomFilter(object text)
    {
        if (string.IsNullOrWhiteSpace(InputKeyword))
        {
            return true;
        }

        if (text is not string templateName)
        {
            return true;
        }

        var input = InputKeyword.ToLower();
        return templateName.ToLower().Contains(input);
    }

    private void RefreshNames()
    {
        // If exactly one box is checked, only names carrying that status marker are kept; if both
        // or neither are checked, every template is shown.
        if (_includedPublished && !_includedDraft)
        {
            Names = _nameWithId.Values.ToList().FindAll(n => n.Contains("(P)"));
        }
        else if (!_includedPublished && _includedDraft)
        {
            Names = _nameWithId.Values.ToList().FindAll(n => n.Contains("(D)"));
        }
        else
        {
            Names = _nameWithId.Values.ToList();
        }
    }

}
