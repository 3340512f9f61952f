/*
 * Sends queued server requests one at a time. A caller sets up a QueueResolver with Init and then
 * Run, which starts a coroutine on the NewServerManager that checks the queue every frame. Each
 * dequeued ProcessQueueData gets ResetIsSending as its end callback, so a finished request lets
 * the next one go. A request still pending after the wait window is treated as done, and its
 * callback is detached so a late completion cannot clear the flag for a newer request. The Get and
 * Post subclasses run the manager's coroutines and report back through their typed callbacks.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Server
{
    public class QueueResolver
    {
        private NewServerManager serverManagerDelegate;
        private Action<ProcessQueueData> onFireListener;
        private Queue<ProcessQueueData> mainQueue = new Queue<ProcessQueueData>();
        private bool isSendingNow;
        private int startSendingUtc;
        private ProcessQueueData lastData;
        /// <summary>
        /// Wait window measured in whole seconds of the Unix timestamp.
        /// </summary>
        private const int previousWaitTime = 2;

        /// <summary>
        /// Must be called before Run, which starts the coroutine on this manager.
        /// </summary>
        public QueueResolver Init(NewServerManager @delegate)
        {
            this.serverManagerDelegate = @delegate;
            return this;
        }

        public QueueResolver SetOnFireListener(RequestType requestType, Action<ProcessQueueData> onFireListener)
        {
            this.onFireListener = onFireListener;
            return this;
        }

        public QueueResolver Run()
        {
            serverManagerDelegate.StartCoroutine(QueueRoutine());
            return this;
        }

        public void AddToQueue(ProcessQueueData data)
        {
            mainQueue.Enqueue(data);
        }
        public void OnDestroy()
        {

        }

        private void ResetIsSending()
        {
            isSendingNow = false;
        }
        
        private IEnumerator QueueRoutine()
        {
            while (true)
            {
                if (mainQueue.Count == 0)
                {
                    yield return null;
                }
                else
                {
                    // Holds back while a send is active and the window has not passed: for a send
                    // started at 100, a check at 102 still waits (2 ≤ 2) and a check at 103
                    // proceeds.
                    if(isSendingNow && DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow) - startSendingUtc <= previousWaitTime)
                    {
                        yield return null;
                    }
                    else
                    {
                        // Detaches the previous request's end callback so it cannot clear
                        // isSendingNow for the request about to start.
                        if (lastData != null)
                        {
                            lastData.ResetRequestEnded();
                        }
                        isSendingNow = true;
                        startSendingUtc = DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow);
                        lastData = mainQueue.Dequeue();
                        lastData.requestEndedCallback = ResetIsSending;
                        lastData.Fire(serverManagerDelegate);

                        // At most one request is dispatched per frame.
                        yield return null;
                    }
                }
            }
        }
    }

    public class ProcessQueueData
    {
        public string token;
        public string path;
        public Action requestEndedCallback;

        /// <summary>
        /// The base Fire does nothing; subclasses supply the actual request.
        /// </summary>
        public virtual RequestType RequestType { get; }

        public virtual void Fire(NewServerManager server)
        {

        }

        public void ResetRequestEnded()
        {
            requestEndedCallback = null;
        }

        public void CallRequestEnded()
        {
            if (requestEndedCallback != null)
            {
                requestEndedCallback();
            }
        }
    }

    public class ProcessQueueDataGet<Response> : ProcessQueueData where Response : ServerBaseResponse
    {
        public Action<Response> callback;
        public bool isFullUpdate;

        public override RequestType RequestType => RequestType.get;
        public override void Fire(NewServerManager @delegate)
        {
            Debug.Log("Get fire " + path);
            // The typed callback runs first, then the end callback releases the queue for the next
            // request.
            @delegate.StartCoroutine(@delegate.ServerGetCoroutineNew<Response>(token, path, (response) =>
            {
                Debug.Log("Get fire ended " + path);
                callback.Invoke(response);
                if(requestEndedCallback != null)
                {
                    requestEndedCallback();
                }
            }, isFullUpdate));
        }
    }

    public class ProcessQueueDataPost<Request, Response> : ProcessQueueData where Request : ServerBaseRequest where Response : ServerBaseResponse
    {
        public Request request;
        public Action<Response> callback;

        public override RequestType RequestType => RequestType.post;

        public override void Fire(NewServerManager @delegate)
        {
            // Logs the request body, serialized with Json.NET, before sending.
            Debug.Log("Post fire " + path + " " + JsonConvert.SerializeObject(request));
            @delegate.StartCoroutine(@delegate.ServerPostCoroutineNew<Request, Response>(token, request, path, (response) =>
            {
                Debug.Log("Post fire ended " + path);
                callback.Invoke(response);
                if (requestEndedCallback != null)
                {
                    requestEndedCallback();
                }
            }));
        }
    }
}
