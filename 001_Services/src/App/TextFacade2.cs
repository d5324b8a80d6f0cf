using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Business.Settings;

namespace App
{
    public sealed class TextFacade2 : ITextResources, IConnectionType
    {
        public string Title
        {
            get { return UrlHelper.Text01 ; }
        }

        public string Subtitle
        {
            get { return UrlHelper.Text02 ; }
        }

        public string Caption
        {
            get { return UrlHelper.DefaultTarget ; }
        }

        public string Description
        {
            get { return UrlHelper.Text04 ; }
        }

        public string Message
        {
            get { return UrlHelper.Text05 ; }
        }

        public string ErrorMessage
        {
            get { return UrlHelper.Text06 ; }
        }

        public string WarningMessage
        {
            get { return UrlHelper.Text07 ; }
        }

        public string InfoMessage
        {
            get { return UrlHelper.Text08 ; }
        }

        public string ButtonOk
        {
            get { return UrlHelper.Text09 ; }
        }

        public string ButtonCancel
        {
            get { return UrlHelper.Text10 ; }
        }

        public string ButtonYes
        {
            get { return UrlHelper.Text11 ; }
        }

        public string ButtonNo
        {
            get { return UrlHelper.Text12 ; }
        }

        public string DisplayName
        {
            get { return StringTable.DecodeString(950289); }
        }

        #region Utils

        public void ShowMessage(string url)
        {
            UrlHelper.OpenUrl( url);
        }

        public void ShowMessage(string url, string target)
        {
            UrlHelper.OpenUrl(url, target);
        }


        #endregion


    }
}
