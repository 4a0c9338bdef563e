/*
 * Subclasses InputField with no added members, so it behaves like InputField.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEditor;
using UnityEditor.UI;

public class MyInputFiled : InputField
{

}
