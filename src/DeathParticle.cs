/*
 * Serializable bundle of one particle effect's name, speed, position and scale.
 */
using System;
using UnityEngine;

[Serializable]
public class DeathParticle
{
    public string name;
    public float speed;
    public Vector3 position;
    public Vector3 particleScale;
}
