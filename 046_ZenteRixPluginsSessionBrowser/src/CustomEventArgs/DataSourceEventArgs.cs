/*
 * Event data pairing the data source being replaced with the one replacing it; both are set once
 * in the constructor and are read-only outside it.
 */
using System;
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Plugins.SessionBrowser.CustomEventArgs
{ 
    public class DataSourceEventArgs : EventArgs
    { 
	public DataSourceEventArgs(IDataSource oldDataSource, IDataSource newDataSource)
	{
		OldDataSource = oldDataSource;
		NewDataSource = newDataSource;
	}
		
	public IDataSource NewDataSource { get; private set; }
	public IDataSource OldDataSource { get; private set; }		
    }
}
