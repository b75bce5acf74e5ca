/*
 * Keeps a table of states keyed by enum value, each holding start, update and end callbacks plus
 * an animation name. setState runs the current state's end, swaps in the new state and runs its
 * start; update forwards to the current state's update. A machine begins in a shared inactive
 * state whose callbacks do nothing.
 */
using System;
using System.Collections.Generic;

/**
 * Base finite state machine. States are registered with an Enum id and start, update and end callbacks,
 * and setState switches from the current state to another one.
 * 
 * StateID refers to the ID of the state, in the current implement it constitutes the Enum which is registered with
 * the Finite State Machine.
 */
public abstract class StateMachine
{
	private Dictionary<Enum, State> states = new Dictionary<Enum, State>();
	private State currentState = State.Inactive;
	
	protected StateMachine()
	{
		
	}
	
	/**
	 * Registers the newly created state so that it can be called whenever the other code wants to move
	 * through states.
	 */
	public void addState(Enum id, stateFunction start, stateFunction update, stateFunction end, string metadata = null)
	{
		// Dictionary.Add throws if the same id is registered twice.
		states.Add(id, new State(id, start, update, end, metadata));
	}
	
	/**
	 * Handles the swapping between states
	 */
	public void setState(Enum state)
	{
		// we are already in this state, no changes necessary
		if(state.Equals(currentStateId))
			return;
	
		// The early return above compares enum type and value, so a registered INACTIVE state is
		// still entered from the shared inactive state.
		currentState.end();
		// The id must be registered, or the lookup throws.
		currentState = states[state];
		currentState.start();
	}
	
	/**
	 * Calls the currently executing state's Update function.
	 */
	public void update()
	{
		currentState.update();
	}
	
	public Enum currentStateId 
	{ 
		get { return currentState.id; } 
	}
	
	/**
	 * A helper string which lets states keep track of an animation which should be playing whilst this state is active
	 * (for example an idle state might want to keep track of an idle animation mainAnim, whereas a run state might want to
	 * keep track of a run animation).
	 * This value is typically set when the state is added in the unique overloaded addState function.
	 */ 
	public string mainAnim { get { return currentState.mainAnim; } }
	
	private class State
	{
		public Enum id;
		public stateFunction start;
		public stateFunction update;
		public stateFunction end;
		
		public string mainAnim;
		
			private static State inactive;
			
			public State(Enum id, stateFunction start, stateFunction update, stateFunction end, string mainAnim = "")
			{
				this.id = id;
				this.start = start;
				this.update = update;
				this.end = end;
				
				this.mainAnim = mainAnim;
			}
			
			/// <summary>
			/// A private enum gives the inactive state an id that no machine registers.
			/// </summary>
			enum InactiveStateId
			{
				INACTIVE,
			}
			
			public static State Inactive
			{
				get
				{
					// Created once and shared by every machine.
					if(inactive == null)
					{
						inactive = new State(InactiveStateId.INACTIVE, doNothing, doNothing, doNothing); 
					}
					
					return inactive;
				}
			}
	
			static void doNothing(){}
		}
		
		public delegate void stateFunction();
			
}
