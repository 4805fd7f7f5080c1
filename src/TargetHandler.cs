/*
 * Declares a void callback type that receives a Target.
 */
using UnityEngine;

public delegate void TargetHandler(Target target); 
