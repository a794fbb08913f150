/*
 * Yieldable handle for an asset load: coroutines wait on it until IsDone turns true. The factories
 * create results in four states: already failed, pending with no request yet, loading from a
 * ResourceRequest, or cached and finished at once. complete marks a pending or loading result
 * done, stores the asset and fires the stored callback.
 */
using System;
using UnityEngine;

public enum AsyncResultType {
    Undefined,
    Loading,
    Cached,
    Failure,
}

public abstract class AsyncResult : CustomYieldInstruction {

    protected float m_progress;

    public AsyncResultType ResultType { get; protected set; }
    public bool IsDone { get; protected set; }
    public ResourceRequest UnderlyingRequest { get; protected set; }
    /// <summary>
    /// While a ResourceRequest is attached, progress comes from it; after complete clears the
    /// request, the stored value of 1 is used.
    /// </summary>
    public float Progress { get { return UnderlyingRequest == null ? m_progress : UnderlyingRequest.progress; } }

    /// <summary>
    /// Unity keeps a yielding coroutine suspended while this is true.
    /// </summary>
    public override bool keepWaiting { get { return !IsDone; } }
}

public class AsyncResult<T> : AsyncResult {

    public T Asset { get; private set; }
    public Action<T> Callback { get; private set; }

    /// <summary>
    /// A failed result is already done, so a coroutine yielding on it resumes at once with a
    /// default asset and no callback.
    /// </summary>
    public static AsyncResult<T> failure() {
        return new AsyncResult<T> {
            ResultType = AsyncResultType.Failure,
            IsDone = true,
            m_progress = 0f,
            UnderlyingRequest = null,
            Asset = default(T),
            Callback = null
        };
    }

    /// <summary>
    /// No request is attached, so Progress stays 0 until complete is called.
    /// </summary>
    public static AsyncResult<T> pending(Action<T> callback = null) {
        return new AsyncResult<T> {
            ResultType = AsyncResultType.Loading,
            IsDone = false,
            m_progress = 0f,
            UnderlyingRequest = null,
            Asset = default(T),
            Callback = callback
        };
    }

    public static AsyncResult<T> loading(ResourceRequest request, Action<T> callback = null) {
        return new AsyncResult<T> {
            ResultType = AsyncResultType.Loading,
            IsDone = false,
            m_progress = 0f,
            UnderlyingRequest = request,
            Asset = default(T),
            Callback = callback
        };
    }

    /// <summary>
    /// The callback runs synchronously before the result is returned and is not stored, so a later
    /// complete call would not run it again.
    /// </summary>
    public static AsyncResult<T> cached(T asset, Action<T> callback = null) {
        AsyncResult<T> result = new AsyncResult<T>();
        result.ResultType = AsyncResultType.Cached;
        result.IsDone = true;
        result.m_progress = 1f;
        result.UnderlyingRequest = null;
        result.Asset = asset;
        result.Callback = null;

        if (callback != null) {
            callback(asset);
        }

        return result;
    }

    /// <summary>
    /// ResultType is left unchanged here, so a loading result still reports Loading after
    /// completion.
    /// </summary>
    public void complete(T asset) {
        IsDone = true;
        m_progress = 1f;
        UnderlyingRequest = null;
        Asset = asset;
        if (Callback != null) {
            Callback(asset);
        }
    }

    /// <summary>
    /// Callback is not copied and is not invoked, so this result keeps its own callback.
    /// </summary>
    public void copy_result_data_from(AsyncResult<T> other) {
        ResultType = other.ResultType;
        IsDone = other.IsDone;
        m_progress = other.m_progress;
        UnderlyingRequest = other.UnderlyingRequest;
        Asset = other.Asset;
    }
}
