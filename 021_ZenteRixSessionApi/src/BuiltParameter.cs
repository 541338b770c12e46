/*
 * Gathers the channels for one parameter under construction, then asks the builder to create the
 * Parameter from them and registers it through the builder's session builder. The channel methods
 * return this, so calls can be chained before AddToSession.
 */
using System;
using System.Collections.Generic;

namespace ZenteRixSessionApi
{
  internal class BuiltParameter<B> : IBuiltParameter, IChannelBuilder where B : ParameterBuilder<B>
  {
    private readonly B builder;
    private readonly List<Channel> channels = new List<Channel>(1);

    internal BuiltParameter(B builder)
    {
      if (builder == null) throw new ArgumentNullException("builder");
      this.builder = builder;
    }

    /// <summary>
    /// The id comes from the builder, not the caller.
    /// </summary>
    private IBuiltParameter NewChannel(long interval, DataSource dataSource, DataType dataType)
    {
      var id = builder.TakeChannelNumber();
      channels.Add(new Channel(id, interval, dataSource, dataType));
      return this;
    }

    public IBuiltParameter OnPeriodicChannel (Frequency frequency, DataType dataType)
    {
        // Channel.Frequency computes one second divided by the interval, so the interval is in
        // nanoseconds.
        return NewChannel(frequency.Interval(), DataSource.Periodic, dataType);
    }

    public IBuiltParameter OnChannel(Channel channel)
    {
      if (channel == null) throw new ArgumentNullException("channel");
      channels.Add(channel);
      return this;
    }

    public Parameter AddToSession()
    {
      // Channels are passed in the order they were added.
      var parameter = builder.BuildParameter(channels);
      builder.sessionBuilder.AddParameter(parameter);
      return parameter;
    }
  }
}
