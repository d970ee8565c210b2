using System;

namespace MisaFen
{
	/// <summary>
	/// Singleton of a plain class that no scene object holds: made on first use and kept until
	/// Release.
	/// </summary>
	public class DetachedSingleton<T> where T : class, new()
	{
		static T the_instance;

		public static T Instance
		{
			get
			{
				if (the_instance == null)
				{
					the_instance = new T();
				}
				return the_instance;
			}
		}

		public static bool HasInstance
		{
			get
			{
				return the_instance != null;
			}
		}

	}
}
