/*
 * Tracks the client session's login state and drives login, logout and re-login after a
 * reconnection. ConnectionController events move the state: a connect sets Logout, a drop sets
 * Invalid, and a reconnect re-authenticates with the stored token if the session was logged in.
 * Login and Logout check the state, enter LoggingIn or LoggingOut, send a request through
 * ClientNetworkService and start a TimeService timeout. The matching reply or the timeout then
 * settles the state, and LoggedIn and LoggedOut tell listeners when the session changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Dravetix;
using Dravetix.ColorRoad;

public class SessionController : MonoBehaviour
{
    /// <summary>
    /// 会话状态枚举
    /// </summary>
    public enum SessionState
    {
        /// <summary>
        /// This is the starting value, since an enum field defaults to its first member. Login and
        /// Logout refuse to act until a connect or reconnect moves the state on.
        /// </summary>
        Invalid,    // 无效
        Logout,     // 已登出
        Login,      // 已登入
        LoggingIn,  // 正在登入
        LoggingOut, // 正在登出
    }

    #region Inner Fields

    /// <summary>
    /// 日志器
    /// </summary>
    private static readonly Dravetix.ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private ConnectionController connectionController;

    private SessionState currentState;

    /// <summary>
    /// At most one pending timeout; every request path starts one and every reply, expiry or drop
    /// clears it.
    /// </summary>
    private IEnumerator timeoutTask;

    public event Action LoggedIn;

    public event Action LoggedOut;

    #endregion

    #region External Fields

    /// <summary>
    /// 当前状态
    /// </summary>
    public SessionState CurrentState
    {
        get { return currentState; }
    }

    /// <summary>
    /// 超时时间（单位：秒）
    /// </summary>
    public float timeout = 10f;

    /// <summary>
    /// Set by any successful login or re-login and cleared by a successful logout; OnReconnected
    /// uses it to decide whether to re-authenticate.
    /// </summary>
    private bool hasLoggedIn;

    /// <summary>
    /// Set only by a successful login reply and never cleared here, so it stays true after a
    /// logout.
    /// </summary>
    private bool startGameLoggedIn;

    /// <summary>
    /// Token from the last successful login reply; DoReconnect sends it back to resume the session.
    /// </summary>
    private string loginToken;

    private Dravetix.ColorRoad.LoginType currentLoginType;
    public Dravetix.ColorRoad.LoginType CurrentLoginType { get { return currentLoginType; } set { currentLoginType = value; } }
    public string LoginToken { get { return loginToken; } }

    #endregion

    #region Inner Methods

    private void Awake()
    {
        // GetComponent expects a ConnectionController on the same GameObject. Every subscription
        // here is undone in OnDestroy, so ClientNetworkService.Instance keeps no delegates
        // pointing at a destroyed component.
        connectionController = GetComponent<ConnectionController>();
        connectionController.Connected += OnConnected;
        connectionController.Disconnected += OnDisconnected;
        connectionController.Reconnected += OnReconnected;
        ClientNetworkService.Instance.ReplyLoginEvent += OnReplyLoginEvent;
        ClientNetworkService.Instance.ReplyLogoutEvent += OnReplyLogoutEvent;
        ClientNetworkService.Instance.ReplyReconnectEvent += OnReplyReconnectEvent;
    }

    private void OnDestroy()
    {
        connectionController.Connected -= OnConnected;
        connectionController.Disconnected -= OnDisconnected;
        connectionController.Reconnected -= OnReconnected;
        ClientNetworkService.Instance.ReplyLoginEvent -= OnReplyLoginEvent;
        ClientNetworkService.Instance.ReplyLogoutEvent -= OnReplyLogoutEvent;
        ClientNetworkService.Instance.ReplyReconnectEvent -= OnReplyReconnectEvent;
    }

    #endregion

    #region External Methods

    /// <summary>
    /// 登入
    /// </summary>
    public void Login()
    {
        if (currentState == SessionState.Invalid)
        {
            logger.Warn("Login failed. invalid state {0}", currentState);
            return;
        }

        // LoggingIn is refused as well, so calling Login again while a request is pending sends no
        // duplicate.
        if (currentState == SessionState.Login || currentState == SessionState.LoggingIn)
        {
            logger.Warn("Already login");
            return;
        }

        DoLogin();
    }

    /// <summary>
    /// 登出
    /// </summary>
    public void Logout()
    {
        if (currentState == SessionState.Invalid)
        {
            logger.Warn("Logout failed. invalid state {0}", currentState);
            return;
        }

        if (currentState == SessionState.Logout || currentState == SessionState.LoggingOut)
        {
            logger.Warn("Already logout");
            return;
        }

        DoLogout();
    }

    #endregion

    #region Inner Methods

    /// <summary>
    /// 再次连接
    /// </summary>
    private void DoReconnect()
    {
        logger.Info("DoReconnect");

        // startGameLoggedIn is set by the first successful login; a session that never logged in
        // does not re-authenticate.
        if (!startGameLoggedIn)
        {
            return;
        }

        // The request uses the login token, read through connectionController.SessionController,
        // plus the device id. Unlike DoLogin, the state is left unchanged while this request is
        // pending.
        var args = new ReconnectArgs();

        args.loginToken = connectionController.SessionController.LoginToken;
        args.loginType = LoginType.DeviceID;
        args.deviceID = SystemInfo.deviceUniqueIdentifier;

        // login to server
        ClientNetworkService.Instance.ServerService.Reconnect(args);

        // start timer
        this.StartTimeout(() =>
        {
            // With no reply in time, the state drops to Logout.
            this.OnReconnectTimeout();
        });
    }

    /// <summary>
    /// 登入
    /// </summary>
    private void DoLogin()
    {
        logger.Info("DoLogin");

        var args = new AccountArgs();

        args.loginType = LoginType.DeviceID;
        args.deviceID = SystemInfo.deviceUniqueIdentifier;

        // login to server
        currentState = SessionState.LoggingIn;
        // The state was switched before the request went out, so a Login call arriving meanwhile
        // is refused.
        ClientNetworkService.Instance.ServerService.Login(args);

        // start timer
        this.StartTimeout(() => 
        {
            // If no reply arrives within timeout seconds (10 by default), the state falls back to
            // Logout.
            this.OnLoginTimeout();
        });
    }

    /// <summary>
    /// 登出
    /// </summary>
    private void DoLogout()
    {
        logger.Info("DoLogout");

        // logout from server
        currentState = SessionState.LoggingOut;
        // LoggingOut is already set, so a repeated Logout is refused while this request is
        // pending.
        ClientNetworkService.Instance.ServerService.Logout();

        // start timer
        this.StartTimeout(() =>
        {
            // A logout with no reply reverts to Login, the state before DoLogout.
            this.OnLogoutTimeout();
        });
    }

    private void OnReconnectTimeout()
    {
        logger.Info("OnReconnectTimeout");

        currentState = SessionState.Logout;
        // Cleared without StopTask because the scheduled action has already fired; the two timeout
        // handlers below do the same.
        timeoutTask = null;
    }

    private void OnLoginTimeout()
    {
        logger.Info("OnLoginTimeout");

        currentState = SessionState.Logout;
        timeoutTask = null;
    }

    private void OnLogoutTimeout()
    {
        logger.Info("OnLogoutTimeout");

        currentState = SessionState.Login;
        timeoutTask = null;
    }

    private void OnDisconnected()
    {
        logger.Info("OnDisconnected");

        // Any drop invalidates the session, even mid-request; the pending timeout is stopped so it
        // cannot later overwrite this state.
        currentState = SessionState.Invalid;
        this.StopTimeout();

        if (LoggedOut != null)
        {
            LoggedOut();
        }
    }

    private void OnConnected()
    {
        logger.Info("OnConnected");

        // A fresh connection starts logged out; login is not automatic.
        currentState = SessionState.Logout;
    }

    private void OnReconnected()
    {
        logger.Info("OnReconnected");

        // hasLoggedIn is false after a successful logout, so a session that was logged out is not
        // resumed.
        if ( hasLoggedIn)
        {
            logger.Info("Re-Reconnect");
            this.DoReconnect();
        } else
        {
            currentState = SessionState.Logout;
        }
    }

    private void OnReplyReconnectEvent(LoginResult result)
    {
        logger.Info("Onreconnect: {0}", result);

        if (result == LoginResult.Success)
        {
            currentState = SessionState.Login;
            hasLoggedIn = true;

            if( LoggedIn != null)
            {
                LoggedIn();
            }
        }
        else
        {
            currentState = SessionState.Logout;
        }
        // Runs on both outcomes, so the reconnect timeout cannot fire afterwards.
        this.StopTimeout();
    }


    /// <summary>
    /// Subscribed to ClientNetworkService.ReplyLoginEvent; ClientService's event of that name
    /// carries a string instead of the reply.
    /// </summary>
    private void OnReplyLoginEvent(LoginResult result, LoginReplyMessage replyMsg)
    {
        logger.Info("OnLogin: {0}", result);

        if (result == LoginResult.Success)
        {
            currentState = SessionState.Login;
            hasLoggedIn = true;
            startGameLoggedIn = true;
            // replyMsg is read only on success.
            loginToken = replyMsg.loginToken;

            if (LoggedIn != null)
            {
                LoggedIn();
            }
        }
        else
        {
            currentState = SessionState.Logout;
        }

        this.StopTimeout();
    }

    private void OnReplyLogoutEvent(LoginResult result)
    {
        logger.Info("OnLogout: {0}", result);

        if (result == LoginResult.Success)
        {
            currentState = SessionState.Logout;
            hasLoggedIn = false;

            if (LoggedOut != null)
            {
                LoggedOut();
            }
        }
        else
        {
            // A failed logout keeps the session logged in.
            currentState = SessionState.Login;
        }

        this.StopTimeout();
    }

    private void StartTimeout(Action action)
    {
        logger.Info("StartTimeout");

        // The earlier task is stopped, so only the newest request's timeout fires.
        if (timeoutTask != null)
        {
            logger.Error("Task is already started");
            TimeService.Instance.StopTask(timeoutTask);
        }

        // Example: with timeout at 10, the action runs 10 seconds after StartTask unless
        // StopTimeout stops it first.
        timeoutTask = TimeService.Instance.CreateScheduledAction(action, TimeSpan.FromSeconds(timeout));
        TimeService.Instance.StartTask(timeoutTask);
    }

    private void StopTimeout()
    {
        logger.Info("StopTimeout");

        // With no task pending this only logs, so a reply arriving after its timeout has fired
        // changes nothing here.
        if (timeoutTask != null)
        {
            TimeService.Instance.StopTask(timeoutTask);
            timeoutTask = null;
        }
    }

    #endregion
}
