using MideTra.Cities.src;
using MideTra.Cities.src.Logic;
using MideTra.Cities.src.Conf;
using MideTra.Cities.src.Conf.ExpenseTypes;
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
