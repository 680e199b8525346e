/*
 * Empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using Assets.Scripts.Infra;
using UnityEngine;

namespace Assets.Scripts.Tests
{

    public class SpinResultTest : MonoBehaviour
    {
    }
}
