/*
 * Lazily creates and caches platform plugin implementations by reflection. On first access, each
 * property builds the class of the same name in the NativeImpl namespace from Assembly-CSharp and
 * keeps it for later calls. Instance is the shared factory, though the public constructor allows
 * other factories with their own caches.
 */
using System;
using UnityEngine;

namespace Native
{
    public sealed class NativeFactory
    {
        /// <summary>
        /// Appended to each type name so Type.GetType looks in Assembly-CSharp, e.g.
        /// NativeImpl.ChatPlugin, Assembly-CSharp.
        /// </summary>
        private const string _assemblyPostFix = ", Assembly-CSharp";

        private IFacebookPlugin _facebook;

        private ITwitterPlugin _twitter;

        private IMetricsPlugin _metrics;

        private ICommonsPlugin _commons;

        private IPurchasePlugin _purchase;

        private IAdPlugin _adPlugin;

        private IChatPlugin _chatPlugin;

        public static readonly NativeFactory Instance = new NativeFactory();

        public IFacebookPlugin Facebook
        {
            get
            {
                // If build throws, the field stays null and the next access tries again; the cast
                // throws InvalidCastException when the found class does not implement the
                // interface.
                if (_facebook == null)
                {
                    _facebook = (IFacebookPlugin)build("NativeImpl.FacebookPlugin");
                }
                return _facebook;
            }
        }

        public ITwitterPlugin Twitter
        {
            get
            {
                if (_twitter == null)
                {
                    _twitter = (ITwitterPlugin)build("NativeImpl.TwitterPlugin");
                }
                return _twitter;
            }
        }

        public IPurchasePlugin Purchase
        {
            get
            {
                if (_purchase == null)
                {
                    _purchase = (IPurchasePlugin)build("NativeImpl.PurchasePlugin");
                }
                return _purchase;
            }
        }

        public ICommonsPlugin Commons
        {
            get
            {
                if (_commons == null)
                {
                    _commons = (ICommonsPlugin)build("NativeImpl.CommonsPlugin");
                }
                return _commons;
            }
        }

        public IMetricsPlugin Metrics
        {
            get
            {
                if (_metrics == null)
                {
                    _metrics = (IMetricsPlugin)build("NativeImpl.MetricsPlugin");
                }
                return _metrics;
            }
        }

        public IAdPlugin AdPlugin
        {
            get
            {
                if (_adPlugin == null)
                {
                    _adPlugin = (IAdPlugin)build("NativeImpl.AdPlugin");
                }
                return _adPlugin;
            }
        }

        public IChatPlugin ChatPlugin
        {
            get
            {
                if (_chatPlugin == null)
                {
                    _chatPlugin = (IChatPlugin)build("NativeImpl.ChatPlugin");
                }
                return _chatPlugin;
            }
        }


        public NativeFactory()
        {
        }

        /// <summary>
        /// Activator needs a public parameterless constructor on the found class; a missing type is
        /// logged and then raised, so callers see an exception rather than null.
        /// </summary>
        private object build(string name)
        {
            Type t = Type.GetType(name + _assemblyPostFix);
            if (t != null)
            {
                return Activator.CreateInstance(t);
            }
            Debug.LogError(name + " not found");
            throw new Exception(name + " not found");
        }
    }
}
