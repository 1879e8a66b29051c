/*
 * Component holding only one public string, lockey, set on each instance.
 */
using MideTra.Math;
using UnityEngine;
using UnityEngine.UI;
using Game.Services;
using Game.Util;


namespace Game.UI.MouseOvers
{
    public class TextMouseOverContext : MonoBehaviour
    {
        public string lockey;
    }
}
