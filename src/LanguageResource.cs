/*
 * Loads a per-language XAML ResourceDictionary embedded in a given assembly and serves its entries
 * as strings by key. The application's Lang property, falling back to zh-cn, picks the file named
 * after that code plus .xaml in the assembly's Language folder through a pack URI. A load failure
 * is logged, shown in a message box and rethrown from the constructor. A key missing at lookup
 * time throws ResourceReferenceKeyNotFoundException naming the dictionary URI and the key.
 */
using NLog;
using System;
using System.Reflection;
using System.Windows;

namespace Common
{
    public class LanguageResource
    {
        ResourceDictionary _resource;
        string _path;
        Logger Logger { get; } = NLog.LogManager.GetCurrentClassLogger();
        private string _assemblyName; 
        public LanguageResource(Assembly assembly)
        {
			_assemblyName = assembly.GetName().Name;
			string languageCode = Application.Current.Properties["Lang"] as string;
			if (String.IsNullOrEmpty(languageCode))
			{
				languageCode = "zh-cn";
			}
			_path = string.Format("pack://application:,,,/{0};component/Language/{1}.xaml", _assemblyName, languageCode);

            try
            {
                _resource = new ResourceDictionary();
                _resource.Source = new Uri(_path, UriKind.Absolute);
                Logger.Info("加载成功 " + _path);
            }
            catch (Exception ex)
            {
                Logger.Info("加载失败 " + _path + "\t" + ex.Message);
                MessageBox.Show("Load file error " + _path + "\t" + ex.Message);
                throw ex;
            }
        }

        public string this[string key]
        {
            get
            {
                //返回资源，存在则返回，不存在则抛出异常
                object value = _resource[key];
                if (value == null)
                {
                    throw new ResourceReferenceKeyNotFoundException(_resource.Source.AbsoluteUri + ":" + key, key);
                }
                return value.ToString();
            }
        }
        /// <summary>
        /// The args are keys themselves: each is looked up in the same dictionary, and its text
        /// fills the matching {0}, {1} placeholder. So a value "{0} saved" with one arg key inserts
        /// that key's text.
        /// </summary>
        public string this[string key, string[] args]
        {
            get
            {
                //返回资源，存在则返回，不存在则抛出异常
                object value = _resource[key];
                if (value == null)
                {
                    throw new ResourceReferenceKeyNotFoundException(_resource.Source.AbsoluteUri + ":" + key, key);
                }
                string[] tmpArgs = new string[args.Length];

                for (int i = 0; i < args.Length; i++)
                {
                    var objArg = _resource[args[i]];
                    if (objArg == null)
                    {
                        throw new ResourceReferenceKeyNotFoundException(_resource.Source.AbsoluteUri + ":" + args[i], args[i]);
                    }
                    tmpArgs[i] = objArg.ToString();
                }

                return string.Format(value.ToString(), tmpArgs);
            }
        }
    }
}
