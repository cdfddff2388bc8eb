// Stand-in for The Last Stand's game framework (TheLastStand.Framework), which is not here: the base
// classes of PortraitAPI's database and of its XML definitions.
using System.Xml.Linq;
using TPLib;

namespace TheLastStand.Framework.Database
{
    public abstract class Database<T> : TPSingleton<T> where T : Database<T>
    {
        public abstract void Deserialize(XContainer container = null);
    }
}

namespace TheLastStand.Framework.Serialization
{
    public abstract class Definition
    {
        public Definition(XContainer container)
        {
            Deserialize(container);
        }

        public abstract void Deserialize(XContainer container);
    }
}
