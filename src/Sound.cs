/*
 * A static sound helper. LoadContent stores the content manager and creates the instance cache,
 * and it must run before any other call. Play fires a one-shot effect from the Audio folder at the
 * option volume, while LoadInstance returns one cached SoundEffectInstance per name. UnloadContent
 * disposes the cached instances and unloads the content.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Cubicle {
    public static class Sound {
        static ContentManager content = null;
        const string folder_name = "Audio/";
        static Dictionary<string, SoundEffectInstance> instances;

        public static void LoadContent(ContentManager content) {
            Sound.content = content;
            instances = new Dictionary<string, SoundEffectInstance>();
        }

        public static void UnloadContent() {
            foreach (SoundEffectInstance instance in instances.Values)
                instance.Dispose();
            instances.Clear();
            content.Unload();
        }

        public static void Play(string fileName) {
            content.Load<SoundEffect>(folder_name + fileName).Play(Options.Instance.SoundVolume, 0, 0);
        }

        public static SoundEffectInstance LoadInstance(string fileName) {
            if (!instances.ContainsKey(fileName))
                instances.Add(fileName, content.Load<SoundEffect>(folder_name + fileName).CreateInstance());
            // Volume is refreshed from Options on every call, including cache hits.
            instances[fileName].Volume = Options.Instance.SoundVolume;
            return instances[fileName];
        }
    }
}
