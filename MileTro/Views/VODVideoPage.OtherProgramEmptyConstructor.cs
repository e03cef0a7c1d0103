/*
 * Declares part of a XAML-compiled page class that also implements property-change notification
 * and an animation-page interface, adding a parameterless constructor.
 */
using System.ComponentModel;
using MileTro.CustomRenderer;
using MileTro.ModelLayer;
using MileTro.Utils;
using MileTro.ViewLogic;
using FormsControls.Base;
using Newtonsoft.Json;
using Syncfusion.DataSource;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MileTro.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VODVideoPage : ContentPage, INotifyPropertyChanged, IAnimationPage {
    /// <summary>
    /// The body is empty, so creating the page runs only the base ContentPage constructor and any
    /// field initializers.
    /// </summary>
    public VODVideoPage() {
    }
}
