// Stand-in for the sponsor image service: answers every image request at once with a blank placeholder
// texture (no network, no pixels); its size is fixed per image slot, the file name in the address.
using System.Collections.Generic;
using UnityEngine;

namespace Sponsor
{
    /// <summary>
    /// Gives the sponsor image at an address.
    /// </summary>
    public static class SponsorImageService
    {
        /// <summary>Placeholder width and height per slot; any other name gets 256 x 256.</summary>
        private static readonly Dictionary<string, int[]> sizes = new Dictionary<string, int[]>
        {
            { "collection", new[] { 512, 256 } },
            { "gameplay", new[] { 1024, 128 } }
        };

        /// <summary>
        /// The image at _address; a query string (such as an anti-cache key) and the file extension
        /// are ignored when choosing the placeholder's size.
        /// </summary>
        public static Texture2D GetImage(string _address)
        {
            string file = _address.Split('?')[0];
            file = file.Substring(file.LastIndexOf('/') + 1);
            int dot = file.LastIndexOf('.');
            string slot = dot < 0 ? file : file.Substring(0, dot);
            int[] size;
            if (!sizes.TryGetValue(slot, out size))
            {
                size = new[] { 256, 256 };
            }
            return new Texture2D(size[0], size[1]);
        }
    }
}
