/*
 * Empty MonoBehaviour that declares no members, so attaching it adds no behavior.
 */
using UnityEngine;

public class StoreKitEventListener : MonoBehaviour {

}
