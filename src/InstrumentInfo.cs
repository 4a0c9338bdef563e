/*
 * Holds an instrument's id, state and name, all as strings.
 */
using UnityEngine;

[SerializeField]
public class InstrumentInfo
{
    public string instrumentId { get; set; }
    public string instrumentState { get; set; }
    public string instrumentName { get; set; }
}
