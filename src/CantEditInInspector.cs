/*
 * Marker attribute for inspector fields; it carries no data.
 */
using UnityEngine;

public class CantEditInInspector : PropertyAttribute
{
    public CantEditInInspector()
    {
    }
}
