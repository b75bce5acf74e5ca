/*
 * Callback types: one receives a DeepThought.Neuron and one takes no arguments.
 */
using UnityEngine;

public delegate void StateServiceEvent(DeepThought.Neuron eData);

//_____________________________________________________________________________________________

public delegate void UserNotificationCallback();
