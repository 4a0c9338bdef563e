/*
 * A static publish/subscribe hub with two lookup levels: module key to a per-module controller,
 * then message key to a list of (receiver, action) entries. Both keys come from ToString on any
 * object, so enums or strings can serve as names. Registering creates the module controller on
 * first use. Detaching and sending need the module to exist and otherwise only log an error. A
 * send calls a snapshot of the matching handlers, newest first, and module controllers are never
 * removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

/// <summary>
/// 事件系统调度器
/// </summary>
internal static class MsgDispatcher
{
    #region Fields

    /// <summary>
    ///模块容器
    /// </summary>
    private static readonly Dictionary<string, ModuleLocalMsgController> mMsgHandlerDict =
        new Dictionary<string, ModuleLocalMsgController>();

    #endregion

    #region Methods

    /// <summary>
    /// 注册事件响应
    /// </summary>
    /// <param name="self"></param>
    /// <param name="ModuleName"></param>
    /// <param name="MsgName"></param>
    /// <param name="action"></param>
    public static void RegisterEvent(this IMsgReceiver self, object ModuleName, object MsgName, Action<object[]> action)
    {
        string ModuleKey = ModuleName.ToString();
        string MsgKey = MsgName.ToString();
        // ToString is called first, so this only rejects objects whose string form is empty or
        // null.
        if (string.IsNullOrEmpty(ModuleKey))
        {
            UnityEngine.Debug.LogError("RegisterModule:" + ModuleKey + " is Null or Empty!!!");
            return;
        }
        if (!mMsgHandlerDict.ContainsKey(ModuleKey))
        {
            // Module controllers are created only here, so a module is unknown to SendEvent until
            // something registers in it.
            mMsgHandlerDict[ModuleKey] = new ModuleLocalMsgController(ModuleKey);
        }
        // Checks on the message name and action happen inside the controller.
        mMsgHandlerDict[ModuleKey].RegisterLocalMsg(self, MsgKey, action);
    }

    /// <summary>
    /// 移除事件响应
    /// </summary>
    /// <param name="self"></param>
    /// <param name="ModuleName"></param>
    /// <param name="MsgName"></param>
    /// <param name="action"></param>
    public static void DetachEvent(this IMsgReceiver self, object ModuleName, object MsgName, Action<object[]> action)
    {
        string ModuleKey = ModuleName.ToString();
        string MsgKey = MsgName.ToString();
        if (string.IsNullOrEmpty(ModuleKey))
        {
            UnityEngine.Debug.LogError("DetachModule:" + ModuleKey + " is Null or Empty!!!");
            return;
        }
        if (!mMsgHandlerDict.ContainsKey(ModuleKey))
        {
            UnityEngine.Debug.LogError("DetachModule:" + ModuleKey + " is not exsist!!!");
            return;
        }
        mMsgHandlerDict[ModuleKey].DetachLocalMsg(self, MsgKey, action);
    }

    /// <summary>
    /// 发送事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ModuleName"></param>
    /// <param name="MsgName"></param>
    /// <param name="paramList"></param>
    public static void SendEvent(this IMsgSender sender, object ModuleName, object MsgName, params object[] paramList)
    {
        string ModuleKey = ModuleName.ToString();
        string MsgKey = MsgName.ToString();
        if (string.IsNullOrEmpty(ModuleKey))
        {
            UnityEngine.Debug.LogError(ModuleKey + " Module SendMsg is Null or Empty!!!");
            return;
        }

        // Sending to a module nobody has registered in logs an error and calls nothing.
        if (!mMsgHandlerDict.ContainsKey(ModuleKey))
        {
            UnityEngine.Debug.LogError(ModuleKey + " Module SendMsg is UnRegister!!!");
            return;
        }

        mMsgHandlerDict[ModuleKey].SendLocalMsg(sender, MsgKey, paramList);
    }

    #endregion

    #region InnerClass

    /// <summary>
    /// An entry is identified by its receiver and action together, so one receiver may register
    /// several different actions for the same message.
    /// </summary>
    private class LocalMsgHandler
    {
        public readonly IMsgReceiver Receiver;
        public readonly Action<object[]> action;

        public LocalMsgHandler(IMsgReceiver receiver, Action<object[]> Action)
        {
            Receiver = receiver;
            action = Action;
        }
    }

    private class ModuleLocalMsgController
    {
        private readonly Dictionary<string, List<LocalMsgHandler>> mMsgHandlerDict =
            new Dictionary<string, List<LocalMsgHandler>>();

        /// <summary>
        /// Used only to prefix log messages.
        /// </summary>
        private string moduleName;

        public ModuleLocalMsgController(string ModuleName)
        {
            moduleName = ModuleName;
        }

        public void RegisterLocalMsg(IMsgReceiver self, string msgName, Action<object[]> action)
        {
            if (string.IsNullOrEmpty(msgName))
            {
                UnityEngine.Debug.LogError(moduleName + " RegisterMsg:" + msgName + " is Null or Empty!!!");
                return;
            }

            if (action == null)
            {
                UnityEngine.Debug.LogError(moduleName + " RegisterMsg:" + msgName + " callback is Null!!!");
                return;
            }

            // Message lists are created lazily here and removed by DetachLocalMsg once they are
            // empty.
            if (!mMsgHandlerDict.ContainsKey(msgName))
            {
                mMsgHandlerDict[msgName] = new List<LocalMsgHandler>();
            }

            List<LocalMsgHandler> handerList = mMsgHandlerDict[msgName];

            foreach (LocalMsgHandler item in handerList)
            {
                // The receiver is compared by reference. Delegate == compares target and method,
                // so the same method on the same instance counts as a duplicate even if the
                // delegate objects were created separately.
                if (item.Receiver == self && item.action == action)
                {
                    UnityEngine.Debug.LogError(moduleName + " RegisterMsg:" + msgName + " ayready Register!!!");
                    return;
                }
            }

            // Appending keeps registration order, which SendLocalMsg walks in reverse.
            handerList.Add(new LocalMsgHandler(self, action));
        }

        public void DetachLocalMsg(IMsgReceiver self, string msgName, Action<object[]> action)
        {
            if (string.IsNullOrEmpty(msgName))
            {
                UnityEngine.Debug.LogError(moduleName + " DetachLocalMsg:" + msgName + " is Null or Empty!!!");
                return;
            }

            if (action == null)
            {
                UnityEngine.Debug.LogError(moduleName + " DetachLocalMsg:" + msgName + " action is Null!!!");
                return;
            }

            // Detaching from a message with no list, or with no matching entry, does nothing and
            // logs nothing.
            if (mMsgHandlerDict.ContainsKey(msgName))
            {
                List<LocalMsgHandler> handerList = mMsgHandlerDict[msgName];
                foreach (LocalMsgHandler item in handerList)
                {
                    if (item.Receiver == self && item.action == action)
                    {
                        // Only the first match is removed and the method returns at once, so the
                        // foreach never advances after the list changes. Removing the last entry
                        // drops the message key, so later sends log it as unregistered until
                        // someone registers again.
                        handerList.Remove(item);
                        if (handerList.Count == 0)
                        {
                            mMsgHandlerDict.Remove(msgName);
                        }

                        UnityEngine.Debug.LogError(moduleName + " DetachLocalMsg:" + msgName + " Success!!!");
                        return;
                    }
                }
            }
        }

        public void SendLocalMsg(IMsgSender sender, string msgName, params object[] paramList)
        {
            if (string.IsNullOrEmpty(msgName))
            {
                UnityEngine.Debug.LogError(moduleName + " SendMsg is Null or Empty!!!");
                return;
            }

            if (!mMsgHandlerDict.ContainsKey(msgName))
            {
                UnityEngine.Debug.LogError(moduleName + " SendMsg is UnRegister!!!");
                return;
            }

            List<LocalMsgHandler> handerList = mMsgHandlerDict[msgName];
            // Invoking from a copy lets handlers register or detach during the send without
            // changing what this loop walks.
            LocalMsgHandler[] snapshot = handerList.ToArray();
            int Count = snapshot.Length;
            // Runs from last to first, so the newest handlers run first. A copy of the list is
            // walked, and handlers removed during the send are skipped. Handlers added during the
            // send are not called this time.
            for (int i = Count - 1; i >= 0; i--)
            {
                var item = snapshot[i];
                if (!handerList.Contains(item))
                {
                    continue;
                }
                // Entries whose receiver is null are removed from the live list instead of being
                // called.
                if (item.Receiver != null)
                {
                    item.action(paramList);
                }
                else
                {
                    handerList.Remove(item);
                }
            }
        }
    }

    #endregion
}
