/*
 * Supplies a display name from StringTable and creates a new NamedImage on each CreateService
 * call.
 */
using System;

namespace App
{
	public sealed class ServiceProvider : IDescribable, IConnectionType
	{
		public ServiceProvider()
		{
		}
		
		public String DisplayName
		{
			get
			{
				// The name is decoded again on every read; nothing caches it.
				return StringTable.DecodeString (16608);
			}
		}
		
		public ImageResource CreateService ()
		{
			return new NamedImage();
		}
	}
}
