/*
 * Bindable progress state for InstallerView; each setter raises a change notification even when
 * the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Nordaria.Core.ViewModel;

namespace Installer.ViewModel;

class InstallerViewModel : ObservableObject
{
    private int m_CurrentValue;
    /// <summary>
    /// Placeholder text shown until the first progress event arrives.
    /// </summary>
    private string m_Description = "Description";

    public int CurrentValue
    {
        get => m_CurrentValue;
        set
        {
            m_CurrentValue = value;
            OnPropertyChanged(nameof(CurrentValue));
        }
    }

    public string Description
    {
        get => m_Description;
        set
        {
            m_Description = value;
            OnPropertyChanged(nameof(Description));
        }
    }
}
