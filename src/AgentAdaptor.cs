/*
 * Waits for the shared AgentHub singleton to report Inited by polling it through a retried
 * observable, then emits true once it is ready or false after giving up. The hub is captured once
 * at construction and exposed so that callers can read agent data, such as the channel id,
 * afterwards.
 */
using System;
using BraroNia.Services;
using CoreKit.Agent;
using UniRx;
using UnityEngine;

namespace BraroNia.Services.Core
{
    public class AgentAdaptor
    {
        public AgentHub AgentHub;

        public AgentAdaptor()
        {
            AgentHub = AgentHub.Instance;
        }

        public void Login()
        {
            Debug.Log("Login");
        }

        public IObservable<bool> EnsureInitialized()
        {
            // Only the private retry exception is retried, up to 30 times at 500 ms intervals,
            // which is roughly 15 seconds. Once retries run out, the error reaches Catch, which
            // logs it and yields false instead of failing the subscriber.
            return WaitForAgentHubInitialized()
                .OnErrorRetry((EnsureAgentHubInitializedRetryException ex) => { Debug.Log("retrying... " + ex.Message); }, 30,
                    TimeSpan.FromMilliseconds(500))
                .Catch((Exception e) =>
                {
                    Debug.LogException(e);
                    return Observable.Return(false);
                });

            // Observable.Create runs this body on every subscription, so each retry reads Inited
            // again instead of replaying a cached result. A hub that is not ready signals the
            // private exception that the retry filter matches.
            IObservable<bool> WaitForAgentHubInitialized()
            {
                return Observable.Create<bool>(observer =>
                {
                    Debug.Log("Called and retrying... " + AgentHub.Inited);
                    if (!AgentHub.Inited)
                    {
                        Debug.LogError("agentHub not ready... " + AgentHub.Inited);

                        observer.OnError(new EnsureAgentHubInitializedRetryException());
                    }
                    else
                    {
                        observer.OnNext(AgentHub.Inited);
                        observer.OnCompleted();
                    }

                    return Disposable.Empty;
                });
            }
        }

        private class EnsureAgentHubInitializedRetryException : Exception
        {
            public EnsureAgentHubInitializedRetryException() : base("EnsureAgentHubInitializedRetryException")
            {
            }
        }
    }
}
