/*
 * Component that stores which filter group (type or size) and which tag name a performer list
 * filter uses; ALL_GROUPS lists both groups, Type first and then Size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Session;
using Game.Services.Settings;
using Game.Session.Sim;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Entities;
using Game.Services;
using Game.Util;
using Game.UI.Session.Ada;

namespace Game.UI.Session.Hotels
{
public class PerformerListFilterContext : MonoBehaviour
{
    public static readonly List<Group> ALL_GROUPS = new List<Group>{ Group.Type, Group.Size };

    public enum Group
    {
        Type,
        Size
    }

    public Group group;
    public string tagname;
}
}
