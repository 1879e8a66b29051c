/*
 * Stores the report type on a button, sets its click handler and fills its label from the
 * localization key. AdaReport reads the type back when the button is clicked.
 */
using System;
using Game.Util;
using Game.Services;
using UnityEngine;
using UnityEngine.Events;

namespace Game.UI.Session.Ada
{
    // This is a MonoBehavior to hold a reference to the
    // report type.
    internal class AdaReportButton : MonoBehaviour
    {
        public AdaReport.Type type;

        public void Initialize(string lockey, AdaReport.Type type, UnityAction onclick)
        {
            this.type = type;
            UIUtil.GetButton(gameObject, "Button")
                .onClick.SetListener(onclick);
            UIUtil.GetTextMesh(gameObject, "Button/Text")
                .text = Loc.Get(lockey);
        }
    }
}
