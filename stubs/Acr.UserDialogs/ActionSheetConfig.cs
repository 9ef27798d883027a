// Stand-in for the Acr.UserDialogs package: the action sheet description built fluently by the app.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class ActionSheetConfig
    {
        public string Title { get; set; }

        public bool UseBottomSheet { get; set; }

        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();

        public ActionSheetOption Cancel { get; set; }

        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ActionSheetConfig SetUseBottomSheet(bool useBottomSheet)
        {
            UseBottomSheet = useBottomSheet;
            return this;
        }

        public ActionSheetConfig Add(string text, Action action = null, string itemIcon = null)
        {
            Options.Add(new ActionSheetOption(text, action, itemIcon));
            return this;
        }

        public ActionSheetConfig SetCancel(string text = null, Action action = null)
        {
            Cancel = new ActionSheetOption(text ?? "Cancel", action);
            return this;
        }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string itemIcon = null)
        {
            Text = text;
            Action = action;
            ItemIcon = itemIcon;
        }

        public string Text { get; }

        public Action Action { get; }

        public string ItemIcon { get; }
    }
}
