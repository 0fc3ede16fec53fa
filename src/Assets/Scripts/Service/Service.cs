/*
 * Sends server requests one at a time and tracks server time. Execute wraps the caller's callbacks
 * so that a success first records the response's server timestamp and runs the globally registered
 * listeners, then queues a delegate in a static list. Only the head of that list runs, and a
 * finished request removes itself and starts the next. A failed request stays at the head and
 * opens the failure dialog, from which ReloadService runs it again or RebootService drops the
 * whole queue and returns to the title scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Service
{
    const string kGlobalServer = "CF/Global Server";

    /// <summary>
    /// Global listeners that run before each request's own callbacks; they are filled through the
    /// Register methods.
    /// </summary>
    private static Action<CommonJoExtentions> _resultSuccess;
    private static Action _resultFailure;

    public static string ApplicationName
    {
        get
        {
            return "MonsterLife";
        }
    }

    public static string WebApplicationName
    {
        get
        {
            return Service.ApplicationName + "Web";
        }
    }

    public static string GlobalDomain
    {
        get
        {
            // Taken from an environment variable when it is set, otherwise a fixed default. Base
            // and Main append to it, so a root ending in a slash gives root, application name,
            // then "Web/rest/server/main/".
            return Environment.GetEnvironmentVariable("MONSTERLIFE_SERVER") ?? "http://app9.server.example:8080/";
        }
    }

    public static string LocalDomain
    {
        get
        {
            return "http://localhost:8080/";
        }
    }

    public static string Base
    {
        get
        {
            return Service.GlobalDomain + Service.WebApplicationName + "/rest";
        }
    }

    public static string Main
    {
        get
        {
            return Service.Base + "/server/main/";
        }
    }

    /// <summary>
    /// Pending requests; index 0 is the one running or the one that last failed.
    /// </summary>
    private static List<Action> _stackList = new List<Action>();

    private static DateTime _serverTime = DateTime.Now;

    private static DateTime _deviceTime = DateTime.Now;

    public static DateTime ServerTime
    {
        get
        {
            // Adds the device time that has passed since the last response to that response's
            // server time: if the last stamp was T and the device clock has moved 30 seconds
            // since, this returns T plus 30 seconds.
            return _serverTime + (DateTime.Now - _deviceTime);
        }
        private set
        {
            _serverTime = value;
            _deviceTime = DateTime.Now;
        }
    }

    public static void RegisterResultSuccess(Action<CommonJoExtentions> result)
    {
        // Removing before adding leaves a delegate registered at most once, however often this is
        // called.
        _resultSuccess -= result;
        _resultSuccess += result;
    }

    public static void RegisterResultFailure(Action result)
    {
        _resultFailure -= result;
        _resultFailure += result;
    }

    public static ServiceStack<Result> Execute<Result>(ServiceAuthor serviceAuthor
                                                     , Enum product
                                                     , int?[] intParams
                                                     , string[] stringParams
                                                     , double?[] doubleParams
                                                     , Action<Result> success
                                                     , Action failure) where Result : CommonJoExtentions
    {
        return Execute<Result>(serviceAuthor, product, intParams, stringParams, doubleParams, false, success, failure);
    }

    public static ServiceStack<Result> Execute<Result>(ServiceAuthor serviceAuthor
                                                     , Enum product
                                                     , int?[] intParams
                                                     , string[] stringParams
                                                     , double?[] doubleParams
                                                     , bool progress
                                                     , Action<Result> success
                                                     , Action failure) where Result : CommonJoExtentions
    {
        // Order on success: server clock update, then global listeners, then the caller's
        // callback.
        Action<Result> resultSuccess = result =>
        {
            Service.ServerTime = result.serverDatetime;

            if (_resultSuccess != null)
            {
                _resultSuccess(result);
            }

            if (success != null)
            {
                success(result);
            }
        };

        Action resultFailure = () =>
        {
            if (_resultFailure != null)
            {
                _resultFailure();
            }

            if (failure != null)
            {
                failure();
            }
        };

        // The wrapped callbacks and a generated id go to the ServiceStack constructor; the queue
        // below decides when it starts.
        return Execute<Result>(new ServiceStack<Result>(
            serviceAuthor
            , product
            , JALNEDOR.UserStatus.GenerateId
            , intParams
            , stringParams
            , doubleParams
            , progress
            , resultSuccess
            , resultFailure
            ));
    }

    private static ServiceStack<Result> Execute<Result>(ServiceStack<Result> stack) where Result : CommonJoExtentions
    {
        // This delegate runs only as the queue head: right below, after the request ahead of it
        // completes, or through ReloadService.
        _stackList.Add(delegate
        {
            if (_stackList.Count > 0)
            {
                if (stack.Progress)
                {
                    LoadingServiceCanvas.Create();
                }

                stack.Start(
                    r =>
                    {
                        // On completion, drop the finished head and start the next queued request,
                        // if any.
                        if (_stackList.Count > 0)
                        {
                            _stackList.RemoveAt(0);

                            if (_stackList.Count > 0)
                            {
                                _stackList[0]();
                            }
                        }

                        if (stack.Progress)
                        {
                            LoadingServiceCanvas.Destroy();
                        }
                    },
                    () =>
                    {
                        // The failed head stays in place, so the queue waits until ReloadService
                        // runs it again or RebootService clears it.
                        FailureService();

                        if (stack.Progress)
                        {
                            LoadingServiceCanvas.Destroy();
                        }
                    }
                );
            }
        });

        // Start at once only when this is the sole entry; otherwise it waits behind the requests
        // ahead of it.
        if (_stackList.Count == 1)
        {
            _stackList[0]();
        }

        return stack;
    }

    public static void RebootService()
    {
        // A fresh list discards every queued request, including a failed head.
        _stackList = new List<Action>();
        MainManager.LoadScene(null, Scene.Title);
    }

    public static void ReloadService()
    {
        // Runs the head again, the request that a failure left in place.
        _stackList[0]();
    }


    private static void FailureService()
    {
        FailureServiceCanvas.Create();
    }

}
