/*
 * Registers the application's view models in the process-wide SimpleIoc.Default container when
 * constructed, and exposes each through a property that resolves it from that container. Without a
 * key, SimpleIoc hands back the same cached instance on every call, so each property returns the
 * same view model on every access, even across separate locator instances.
 */
using GalaSoft.MvvmLight.Ioc;
using Releaser.ViewModel.Dialogs;

namespace Releaser.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Registration must happen before any property below is read, because GetInstance
            // fails for unregistered types.
            SimpleIoc.Default.Register<MainViewModel>();

            SimpleIoc.Default.Register<SettingsViewModel>();

            SimpleIoc.Default.Register<ProfileSelectorViewModel>();

            SimpleIoc.Default.Register<SettingsNugetViewModel>();
            SimpleIoc.Default.Register<SettingsVersionCompareViewModel>();
            SimpleIoc.Default.Register<SettingsNuspecGenerationViewModel>();
            SimpleIoc.Default.Register<SettingsSigningViewModel>();

            SimpleIoc.Default.Register<SystemSettingsViewModel>();

            SimpleIoc.Default.Register<NugetChangesDialogViewModel>();
        }

        /// <summary>
        /// NugetChangesDialogViewModel creates its own locator and reads Main here to reach the
        /// shared MainSettings.
        /// </summary>
        public MainViewModel Main => SimpleIoc.Default.GetInstance<MainViewModel>();

        public SettingsViewModel Settings => SimpleIoc.Default.GetInstance<SettingsViewModel>();

        public ProfileSelectorViewModel ProfileSelector =>
            SimpleIoc.Default.GetInstance<ProfileSelectorViewModel>();

        public SettingsNugetViewModel SettingsNuget => SimpleIoc.Default.GetInstance<SettingsNugetViewModel>();
        public SettingsVersionCompareViewModel SettingsVersionCompare => SimpleIoc.Default.GetInstance<SettingsVersionCompareViewModel>();
        public SettingsNuspecGenerationViewModel SettingsNuspecGeneration => SimpleIoc.Default.GetInstance<SettingsNuspecGenerationViewModel>();
        public SettingsSigningViewModel SettingsSigning => SimpleIoc.Default.GetInstance<SettingsSigningViewModel>();

        public SystemSettingsViewModel SystemSettings => SimpleIoc.Default.GetInstance<SystemSettingsViewModel>();


        public NugetChangesDialogViewModel NugetChangesDialog => SimpleIoc.Default.GetInstance<NugetChangesDialogViewModel>();


        public static void Cleanup()
        {
            // do nothing
        }
    }
}
