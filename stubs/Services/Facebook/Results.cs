// Plain stand-in for the Facebook Unity SDK (Facebook.Unity): the result types that FB hands to the
// game's callbacks, and the access token of the signed-in stand-in user.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        /// <summary>Empty unless the call failed.</summary>
        string Error { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        /// <summary>The "data" list of the answer (empty when it has none).</summary>
        IList<object> ResultList { get; }

        /// <summary>The picture, for a picture query.</summary>
        Texture2D Texture { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    /// <summary>The one result class behind every result interface.</summary>
    internal sealed class StandInResult : ILoginResult, IGraphResult, IAppLinkResult
    {
        public string Error { get; set; }

        public string RawResult { get; set; }

        public bool Cancelled { get; set; }

        public IList<object> ResultList { get; set; }

        public Texture2D Texture { get; set; }

        public string Url { get; set; }
    }

    public sealed class AccessToken
    {
        internal AccessToken(string userId)
        {
            this.UserId = userId;
        }

        /// <summary>Null while nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
    }
}
