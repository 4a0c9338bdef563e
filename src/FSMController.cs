/*
 * A string-keyed finite state machine: states are registered with optional enter and exit
 * callbacks, and each state keeps its own table of transitions keyed by order name. Start must run
 * after the initial state is added. HandleEvent looks up the order in the current state's table,
 * then runs the old state's exit, the transition callback and the new state's enter, in that
 * order. Orders not found in the current state's table, or sent before Start, are ignored.
 */
using System.Collections.Generic;

/// <summary>
/// 有限状态机
/// </summary>
public class FSMController
{
    /// <summary>
    /// 状态结构体，其中包含名字，进出回调
    /// </summary>
	public class FSMState
    {
        public string stateName;

        public FSMCallfunc onEnter;

        public FSMCallfunc onExit;
        
        /// <summary>
        /// Each order maps to one transition, so adding the same order twice from one state
        /// replaces the earlier target and callback.
        /// </summary>
        public readonly Dictionary<string,FSMTranslation> TranslationDict = new Dictionary<string, FSMTranslation>();

        public FSMState(string name, FSMCallfunc enter = null, FSMCallfunc exit = null)
        {
            stateName = name;
            onEnter = enter;
            onExit = exit;
        }
    }

    /// <summary>
    /// 状态转换字段
    /// </summary>
    public class FSMTranslation
    {
        /// <summary>
        /// 源状态
        /// </summary>
        public string fromState;

        /// <summary>
        /// 命令名称
        /// </summary>
        public string orderName;

        /// <summary>
        /// 新状态
        /// </summary>
        public string toState;
        
        public FSMCallfunc onTranslationCallback;

        public FSMTranslation(string fromState, string orderName, string toState, FSMCallfunc onTranslationCallback)
        {
            this.fromState = fromState;
            this.toState = toState;
            this.orderName = orderName;
            this.onTranslationCallback = onTranslationCallback;
        }
    }

    /// <summary>
    /// 状态池
    /// </summary>
    private readonly Dictionary<string,FSMState> mStateDict = new Dictionary<string, FSMState>();

    public FSMController()
    {
        
    }

    /// <summary>
    /// 当前状态
    /// </summary>
    public FSMState State { get; private set; }

    /// <summary>
    /// 添加状态
    /// </summary>
    public void AddState( string stateName,FSMCallfunc enter = null, FSMCallfunc exit = null)
    {
        // Adding a name again builds a new FSMState, which drops every transition already added
        // from that state.
        mStateDict[stateName] = new FSMState(stateName, enter, exit);
    }

    /// <summary>
    /// 添加状态切换过程
    /// </summary>
    /// <param name="fromState">初态</param>
    /// <param name="toState">终态</param>
    /// <param name="orderName">命令名</param>
    /// <param name="callfunc">切换时的回调</param>
    public void AddTranslation(string fromState,string orderName,string toState,FSMCallfunc callfunc)
    {
        //切换字段
        FSMTranslation translation = new FSMTranslation(fromState, orderName, toState, callfunc);

        // fromState must already be added or the indexer throws. toState is not looked up until
        // HandleEvent switches to it.
        mStateDict[fromState].TranslationDict[orderName] = translation;
    }

    /// <summary>
    /// 开始状态机运行，并定义初始状态
    /// </summary>
    public void Start(string name)
    {
        // Start does not run any exit callback, so calling it again just jumps to the named state.
        State = mStateDict[name];
        if (State.onEnter != null)
        {
            State.onEnter();
        }
    }
    
    /// <summary>
    /// 处理一个切换命令
    /// </summary>
    /// <param name="orderName"></param>
    public void HandleEvent(string orderName,params object[] param)
    {
        if (State!=null)
        {
            // The order is looked up only in the current state's own table. A miss leaves State
            // and all callbacks untouched.
            if (mStateDict[State.stateName].TranslationDict.ContainsKey(orderName))
            {
                if (State.onExit!=null)
                {
                    State.onExit();
                }
                //状态转换具体执行
                FSMTranslation translation = mStateDict[State.stateName].TranslationDict[orderName];
                // The transition callback gets the caller's params array unchanged; enter and exit
                // callbacks are called with no arguments, so they receive an empty array.
                translation.onTranslationCallback.Invoke(param);
                //指向新状态
                State = mStateDict[translation.toState];
                
                if (State.onEnter!=null)
                {
                    State.onEnter();
                }
            }
        }
    }

    public void Clear()
    {
        // State is not cleared here, so it still refers to the last active state after the
        // dictionary is emptied.
        mStateDict.Clear();
    }

    public delegate void FSMCallfunc(params object[] param);
}
