/*
 * Helpers for reflection, reading key/value server messages and caching downloaded images.
 * SetWebImage runs a coroutine on the target Image that first asks GetTextureFromFile for a PNG
 * under persistentDataPath/repo. Only when no file exists does it download from the URL, store the
 * image with SaveTextureToFile and show it. The file name is the cache key, so a later call with
 * the same name loads from disk without a download.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

using Bramevex.Core;
using Bramevex.Management.Net;

namespace Bramevex.Util
{
	public abstract class KUtils
    {
		protected KUtils ()
        {
		}

        // <summary>
        // Abstract클래스를 직렬화 (JSON DATA)
        // </summary>
        // <returns>직렬화 리턴</returns>
        // <param name="target">상속받은 Immutable 인터페이스</param>
        // <typeparam name="T">제너릭 타입</typeparam>
        public static IDictionary<string, object> GetParams<T>(T target) where T : GameConf
        {
			IDictionary<string, object> @params = new Dictionary<string, object>();
			// Only the public properties of the static type T are read, not extra ones on the
			// runtime subclass. A getter that throws passes its exception on.
			PropertyInfo[] properties = typeof(T).GetProperties();
			foreach (PropertyInfo property in properties)
			{
				@params.Add(property.Name, property.GetValue(target, null));	
			}

			return @params;
		}

		public static string getValueMessage(WSMessage[] array, string key)
        {
			foreach(WSMessage message in array)
            {
				// The first message with a matching key wins. The "[]" fallback parses as an empty
				// array through JsonHelper.ToArray.
				if(message.key == key)
                {
					return message.value;
				}
			}

			return "[]";
		}

		public static string getStatusMessage(WSMessage[] array)
        {
			foreach(WSMessage message in array)
            {
				// Same scan for the "status" key, giving "error" when it is absent.
				if(message.key == "status")
                {
					return message.value;
				}
			}

			return "error";
		}

        public static void SetWebImage(Image img, string url, string fileName)
        {
            // The coroutine runs on the Image, so it stops if the Image's GameObject is turned off
            // or destroyed.
            img.StartCoroutine(_setWebImage(img, url, fileName));
        }
        
        private static IEnumerator _setWebImage(Image img, string url, string fileName)
        {
            Sprite sprite = GetTextureFromFile(fileName);
            if (sprite)
            {
                img.sprite = sprite;
                yield return 0;
            }
            else
            {
                // 기존 파일이 없으면 새로 다운받아라!
                WWW www = new WWW(url);
                yield return www;
                // A failed download is neither cached nor shown.
                if (!string.IsNullOrEmpty(www.error))
                    yield break;

                // 텍스쳐에 붙이기! 
                Texture2D tex = new Texture2D(1, 1, TextureFormat.ETC2_RGBA8, false);
                // LoadImageIntoTexture resizes the texture to the downloaded image, so the 1x1
                // size set at creation does not last.
                www.LoadImageIntoTexture(tex);
                tex.filterMode = FilterMode.Bilinear;
                tex.anisoLevel = 8;

                // 저장하고 
                SaveTextureToFile(tex, fileName);
                // 스프라이트로 로드! 
                img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }

        public static void SaveTextureToFile(Texture2D texture, string fileName)
        {
            string savePath = string.Empty;

            byte[] bytes;
            bytes = texture.EncodeToPNG();

            // All cached images share this folder, so file names must be unique across images.
            savePath = Application.persistentDataPath + "/repo";
            string path = Path.Combine(savePath, fileName);
            try
            {
                // 쓰고!
                FileStream file = File.Open(path, FileMode.Create);
                BinaryWriter binary = new BinaryWriter(file);
                binary.Write(bytes);
                file.Close();
            }
            catch (DirectoryNotFoundException)
            {
                // Reached when the repo folder does not exist yet, for example on the first save:
                // the folder is created and the write is tried once more. Other IO exceptions pass
                // on to the caller.
                Directory.CreateDirectory(Application.persistentDataPath + "/repo");
                // 쓰고!
                FileStream file = File.Open(path, FileMode.Create);
                BinaryWriter binary = new BinaryWriter(file);
                binary.Write(bytes);
                file.Close();
            }
        }

        public static Sprite GetTextureFromFile(string fileName)
        {
            var savePath = Application.persistentDataPath + "/repo";
            string path = Path.Combine(savePath, fileName);

            // A missing file gives null, which _setWebImage treats as a cache miss.
            if (File.Exists(path))
            {
                byte[] bytes = File.ReadAllBytes(path);
                Texture2D tex = new Texture2D(4, 4, TextureFormat.ETC2_RGBA8, false);
                // LoadImage replaces the 4x4 size and the format with those of the stored PNG.
                tex.LoadImage(bytes);

                return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(.5f, .5f));
            }
            return null;
        }

        public static T ToEnum<T>(string value)
        {
            // Same as Extend.ToEnum: case is ignored and an unknown name throws.
            return (T)System.Enum.Parse(typeof(T), value, true);
        }
    }
}
