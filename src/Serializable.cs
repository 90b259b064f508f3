/*
 * Contract for objects that turn themselves into a byte array and restore themselves from one.
 */
using UnityEngine;
using System;

public interface Serializable
{
    byte[] Serialize();
    void UnSerialize(byte[] ss);
}
