/*
 * Root of the node tree. Initialise caches the tick and lateTick child lists, registers this
 * object as a facade and sends an initialise message down the tree. After that, Update and
 * LateUpdate send one cached message per frame through each relay child of those lists. Relays
 * with no reference, or whose referenced node has a false enabled child, are skipped. GUIEvent
 * sends a guiEvent message down the tree.
 */
using System.Collections.Generic;
using DeepThought;
using UnityEngine;

public sealed class DeepThoughtRoot : NeuronEx
{
    private const string RELAY_STRING = "relay";
    private const string ENABLED_STRING = "enabled";

    private DeepThoughtBehaviour _deepThoughtBehaviour;
    private Neuron tickMessage;
    private Neuron lateTickMessage;
    private Neuron guiEventMessage;
    private Neuron tickRelayList;
    private Neuron lateTickRelayList;
    private Neuron enabledNeuron;
    /// <summary>
    /// One list serves both tick and late tick. It is refilled whenever it was filled from the other
    /// list or its count differs from the child count of the list being sent.
    /// </summary>
    private List<Neuron> _relays = new List<Neuron>();
    private Neuron _relaysRoot;
    private bool initialised;

    public DeepThoughtRoot(Neuron parent, CreationParameters parameters)
        : base(parent, parameters)
    {
    }

    public DeepThoughtBehaviour DeepThought
    {
        get { return _deepThoughtBehaviour; }
    }

    public Neuron GetTickRelayList()
    {
        return tickRelayList;
    }

    public Neuron GetLateTickRelayList()
    {
        return lateTickRelayList;
    }

    public void Initialise(DeepThoughtBehaviour deepThoughtBehaviour)
    {
        _deepThoughtBehaviour = deepThoughtBehaviour;
        // Both messages are built once here and reused every frame.
        tickMessage = Extensions.CreateMessage(TICK_STRING, null);
        tickRelayList = tryGetChild(TICK_STRING);
        lateTickMessage = Extensions.CreateMessage("lateTick", null);
        lateTickRelayList = tryGetChild("lateTick");
        guiEventMessage = Extensions.CreateMessage("guiEvent", DOWN_STRING);

        Facades<DeepThoughtRoot>.Register(this);

        message(Extensions.CreateMessage(INITIALISE_STRING, DOWN_STRING));

        initialised = true;
    }

    public void Update()
    {
        if (!initialised)
        {
            return;
        }

        if (tickRelayList == null)
        {
            Debug.LogWarning("tick relay root is null. Many things rely on tick.");
            return;
        }

        SendRelays(tickRelayList, tickMessage);
    }

    public void LateUpdate()
    {
        if (!initialised)
        {
            return;
        }

        SendRelays(lateTickRelayList, lateTickMessage);
    }

    private void SendRelays(Neuron relayRoot, Neuron message)
    {
        if (relayRoot == null)
        {
            return;
        }

        // The list is refreshed only when the list sent or the child count changes; a relay swapped
        // for another keeps the count and leaves the cached list as it was.
        if (_relaysRoot != relayRoot || _relays.Count != relayRoot.numChildren)
        {
            _relaysRoot = relayRoot;
            _relays.Clear();

            relayRoot.getChildren(DeepThoughtRoot.RELAY_STRING, _relays);
        }

        for (int i = 0; i < _relays.Count; ++i)
        {
            Relay relay = (Relay) _relays[i];

            if (relay.Reference == null)
            {
                continue;
            }

            // A referenced node with no enabled child counts as enabled.
            Neuron enabled = relay.Reference.tryGetChild(ENABLED_STRING);
            if (enabled != null && !enabled.getValue().getBoolean())
            {
                continue;
            }

            relay.Send(message);
        }
    }

    public void PostRender()
    {
    }

    public void GUIRepaint()
    {
    }

    public void GUIEvent()
    {
        if (initialised)
        {
            message(guiEventMessage);
        }
    }

    public void DrawGizmos()
    {
    }
}
