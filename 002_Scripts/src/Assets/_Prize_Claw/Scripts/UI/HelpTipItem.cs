/*
 * Declares a MonoBehaviour with no members, so attaching it adds a component type but no
 * behaviour.
 */
using UnityEngine;

public class HelpTipItem : MonoBehaviour 
{

}
