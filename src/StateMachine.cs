/*
 * Frame-driven state machine whose states are registered by index with optional enter, tick and
 * exit callbacks. Reset sizes a list of empty slots, RegisterState fills a slot, and ReserveState
 * records the next state to switch to. Each Tick first applies a pending reservation by exiting
 * the current state and entering a new State object, then ticks the current state. A reservation
 * made during that tick exits the state at once and leaves no current state, so the new state is
 * entered on the next Tick.
 */
using System.Collections.Generic;

public class StateMachine : EngineBehaviour {
    public delegate void StateMethod( StateMachine stateMachine );

    public class StateInfo {
        public StateInfo( string name, StateMethod enterMethod, StateMethod tickMethod, StateMethod exitMethod ) {
            this.name = name;
            // The name hash is cached so GetStateId can skip most string comparisons.
            this.nameHash = this.name.GetHashCode();
            this.enterMethod = enterMethod;
            this.tickMethod = tickMethod;
            this.exitMethod = exitMethod;
        }

        public string Name { get { return this.name; } }
        public int NameHash { get { return this.nameHash; } }
        public StateMethod EnterMethod { get { return this.enterMethod; } }
        public StateMethod TickMethod { get { return this.tickMethod; } }
        public StateMethod ExitMethod { get { return this.exitMethod; } }

        private string name;
        private int nameHash;
        private StateMethod enterMethod;
        private StateMethod tickMethod;
        private StateMethod exitMethod;
    }

    public class State {
        public State( StateMachine stateMachine, int stateId ) {
            this.stateId = stateId;
            // Read at construction, after Tick has already recorded the outgoing state's id.
            this.previousStateId = stateMachine.PreviousStateId;

            this.stateInfo = stateMachine.GetStateInfo( stateId );
        }

        public int StateId { get { return this.stateId; } }
        public int PreviousStateId { get { return this.previousStateId; } }
        public int Step { get; set; }
        public StateInfo Info { get { return this.stateInfo; } }

        public float StateTime { get { return this.stateTime; } }

        public void Enter( StateMachine stateMachine ) {
            // With no enter callback, the method returns before resetting Step and the timer.
            if ( this.Info.EnterMethod == null ) {
                return;
            }
            this.Step = 0;
            this.stateTime = 0.0f;
            this.Info.EnterMethod( stateMachine );
        }

        public void Tick( StateMachine stateMachine ) {
            if ( this.Info.TickMethod != null ) {
                this.Info.TickMethod( stateMachine );
            }

            // Time is advanced after the callback, so the first tick of a state sees StateTime of
            // 0.
            this.stateTime += Engine.GameDeltaTime;
        }

        public void Exit( StateMachine stateMachine ) {
            if ( this.Info.ExitMethod == null ) {
                return;
            }
            this.Info.ExitMethod( stateMachine );
        }

        private StateInfo stateInfo = null;
        private int stateId = -1;
        private int previousStateId = -1;
        private float stateTime = 0.0f;
    }

    private State currentState = null;
    private int previousStateId = -1;
    private int reservedStateId;
    private List<StateInfo> stateInfoList = new List<StateInfo>( );

    public int CurrentStateId {
        get {
            return ( this.currentState != null ) ? this.currentState.StateId : -1;
        }
    }
    public State CurrentState { get { return this.currentState; } }
    public int PreviousStateId { get { return this.previousStateId; } }
    public int ReservedStateId { get { return this.reservedStateId; } }

    public int GetStateId( string name ) {
        // Hash equality alone can collide, so a matching hash is confirmed by comparing the names;
        // unregistered null slots are skipped.
        int nameHash = name.GetHashCode( );
        for ( int i = 0; i < this.stateInfoList.Count; ++i ) {
            if ( this.stateInfoList[i] == null ) { continue; }
            if ( this.stateInfoList[i].NameHash != nameHash ) { continue; }
            if ( this.stateInfoList[i].Name != name ) { continue; }
            return i;
        }
        return -1;
    }

    public StateInfo GetStateInfo( int stateId ) {
        // Ids at or past the slot count return null, which makes createState return null and
        // leaves the machine with no current state.
        if ( stateId >= this.stateInfoList.Count ) {
            return null;
        }
        return this.stateInfoList[stateId];
    }

    public void Reset( int stateCount ) {
        TraceLog( );
        // Replaces all registrations with stateCount empty slots; registration must follow, since
        // RegisterState rejects ids at or past this count.
        this.stateInfoList = new List<StateInfo>( stateCount );
        for ( int i = 0; i < stateCount; ++i ) {
            this.stateInfoList.Add( null );
        }
    }

    public bool RegisterState( int id, string name, StateMethod enterMethod, StateMethod tickMethod, StateMethod exitMethod ) {
        TraceLog( );
        if ( id >= this.stateInfoList.Count ) {
            return false;
        }
        // Duplicate names are rejected, but registering a new name on an id that is already filled
        // replaces the earlier entry.
        if ( GetStateId( name ) >= 0 ) {
            return false;
        }
        this.stateInfoList[id] = new StateInfo( name, enterMethod, tickMethod, exitMethod );
        return true;
    }

    public bool ReserveState( int id ) {
        // No validation is done; passing a negative id cancels a pending reservation, because Tick
        // only acts on ids of 0 or more.
        this.reservedStateId = id;
        return true;
    }

    public void Tick( ) {
        if ( this.reservedStateId >= 0 ) {
            if ( this.currentState != null ) {
                this.currentState.Exit( this );
                // CurrentStateId still returns the old state here, since currentState is replaced
                // only afterwards.
                this.previousStateId = this.CurrentStateId;
            }
            int reservedStateId = this.reservedStateId;
            // The reservation is cleared before the new state is entered, so an enter callback can
            // reserve another state for the next tick.
            this.reservedStateId = -1;
            this.currentState = this.createState( reservedStateId );
            if ( this.currentState != null ) {
                this.currentState.Enter( this );
            }
        }
        if ( this.currentState != null ) {
            this.currentState.Tick( this );
        }
        // Handles a reservation made by the tick callback: the state exits now, and the reserved
        // state is entered at the start of the next Tick.
        if ( this.reservedStateId >= 0 ) {
            if ( this.currentState != null ) {
                this.currentState.Exit( this );
            }
            this.previousStateId = this.CurrentStateId;
            this.currentState = null;
        }
    }

    private State createState( int stateId ) {
        StateInfo stateInfo = this.GetStateInfo( stateId );
        if ( stateInfo == null ) {
            return null;
        }
        return new State( this, stateId );
    }
}
