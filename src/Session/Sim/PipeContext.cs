/*
 * Unity component holding a RangeType and an infraconnected flag.
 */
using Game.Session.Board;
using UnityEngine;

namespace Game.Session.Sim
{

public class PipeContext : MonoBehaviour
{
    public RangeType type;
    public bool infraconnected;
}

}
