/*
 * Shows one policy as a row of an explorer list, with its name and its local and offsite quotas,
 * and opens a PolicyView for that same policy when the explorer asks for one.
 */
using System;
using System.Windows.Forms;
using dratavo.app.ui;
using dratavo.arch.explorer;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;

namespace dratavo.arch.explorer
{
    #region PolicyListViewItem
    public class PolicyListViewItem : ExplorerListViewItem
    {
        private Policy mPolicy = null ;
        

        public PolicyListViewItem()
        {
        }

        public void init(Policy aPolicy)
        {
            mPolicy = aPolicy;
            // Clearing first makes a repeated init replace the row's columns instead of appending
            // two more quota columns after the old ones.
            SubItems.Clear();
            UseItemStyleForSubItems = true;
            ImageIndex = PoliciesView.IMAGE_INDEX;

            CDPLang lang = CDPLang.GetCDPLang();
            SubItems[0].Text = aPolicy.Name;
            // A local quota of 5 gives "5 " followed by the localized GB unit, with a space
            // between number and unit.
            SubItems.Add(Convert.ToString(aPolicy.LocalQuota) + " " + lang.GB );
            SubItems.Add(Convert.ToString(aPolicy.OffsiteQuota) + " " + lang.GB );
        }

        public override bool isBrowsable()
        {
            return false ;
        }

        public override  ExplorerView getExplorerView(ExplorerView aParent)
        {
            PolicyView view = new PolicyView(aParent);
            // The view is built from the policy stored by init, so init must run before the
            // explorer asks for a view.
            view.init(mPolicy);
            return view ;
        }
    }

     
    #endregion
 
}
