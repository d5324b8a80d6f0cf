/*
 * Holds a form's description as mutable data: the identifiers of its user name, password and
 * submit controls, plus a flag telling whether it was discovered. It has no logic or validation.
 */
using Daldevel.RemoteDesktopManager.Business;




using Daldevel.RemoteDesktopManager;

using Daldevel;

namespace App
{
    sealed public class FormDescriptor
    {
        private bool discovered;
        private string formId;
        private string passwordControlId;
        private string submitControlId;
        /// <summary>
        /// Kept separate from submitControlId, so setting one never updates the other. The array is
        /// stored and returned by reference, so a caller's changes to it show through the property.
        /// </summary>
        private string[] submitControlIds;
        private string userNameControlId;

        public FormDescriptor() { }

        #region Properties (6) 

        public bool Discovered
        {
            get { return discovered; }
            set { discovered = value; }
        }

        public string FormId
        {
            get { return formId; }
            set { formId = value; }
        }

        public string PasswordControlId
        {
            get { return passwordControlId; }
            set { passwordControlId = value; }
        }

        public string SubmitControlId
        {
            get { return submitControlId; }
            set { submitControlId = value; }
        }

        public string[] SubmitControlIds
        {
            get { return submitControlIds; }
            set { submitControlIds = value; }
        }

        public string UserNameControlId
        {
            get { return userNameControlId; }
            set { userNameControlId = value; }
        }

        #endregion Properties 
    }
}
