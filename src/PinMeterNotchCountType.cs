/*
 * Pin meter notch-count choices; member values are indices zero to nine, not the notch counts in
 * their names.
 */
using JsonFx.Json;
using JsonFx.Serialization;
using UnityEngine;
using UnityEngine.UI;

public enum PinMeterNotchCountType {
    Notches_9,
    Notches_11,
    Notches_21,
    Notches_23,
    Notches_25,
    Notches_27,
    Notches_29,
    Notches_31,
    Notches_41,
    Notches_51
}
