using UnityEngine;

namespace Ixlevia
{
    /// <summary>
    /// Holds no members and does nothing.
    /// </summary>
    public class XboxLiveManager : MonoBehaviour
    {
        #region Public

        #endregion Public

        #region Private

        #endregion Private
    }
}
