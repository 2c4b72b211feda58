// Stand-in for UniRx's ObservableWWW and WWWErrorException (requests over the engine's WWW, run on the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<string>(o => Fetch(new WWW(url, null, headers), o, progress, w => w.text));
        }

        public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<WWW>(o => Fetch(new WWW(url, null, headers), o, progress, w => w));
        }

        public static IObservable<string> Post(string url, WWWForm content, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<string>(o => Fetch(new WWW(url, content), o, progress, w => w.text));
        }

        /// <summary>Waits for the request frame by frame, then emits its result and completes, or fails with WWWErrorException.</summary>
        static IEnumerator Fetch<T>(WWW www, IObserver<T> observer, IProgress<float> progress, Func<WWW, T> result)
        {
            while (!www.isDone)
            {
                progress?.Report(www.progress);
                yield return null;
            }
            progress?.Report(www.progress);
            if (!string.IsNullOrEmpty(www.error)) { observer.OnError(new WWWErrorException(www)); yield break; }
            observer.OnNext(result(www));
            observer.OnCompleted();
        }
    }

    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }
        public bool HasResponse { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }

        /// <summary>The status code is read from the error text's leading number (e.g. "404 Not Found").</summary>
        public WWWErrorException(WWW www) : base(www.error)
        {
            RawErrorMessage = www.error;
            ResponseHeaders = www.responseHeaders ?? new Dictionary<string, string>();
            string head = RawErrorMessage.Split(' ', ':')[0];
            if (int.TryParse(head, out int code)) { HasResponse = true; StatusCode = (HttpStatusCode)code; }
        }
    }
}
