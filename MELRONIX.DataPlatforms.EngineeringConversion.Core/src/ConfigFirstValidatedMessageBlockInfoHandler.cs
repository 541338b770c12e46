using System.Buffers.Binary;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Contracts.MessageValidator;
using MELRONIX.DataPlatforms.Contracts.MessageValidator.Entities;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;

namespace MELRONIX.DataPlatforms.EngineeringConversion.Core
{
    /// <summary>
    /// Loads the configuration each config block names as the block passes, before the blocks are
    /// spread over several conversion workers, so that no worker converts a row ahead of the
    /// configuration it needs. The workers meet the same configuration again and skip it.
    /// </summary>
    public class ConfigFirstValidatedMessageBlockInfoHandler : IValidatedMessageBlockInfoHandler
    {
        private readonly ISessionBasedEssentialsService sessionBasedEssentialsService;
        private readonly IValidatedMessageBlockInfoHandler next;

        public ConfigFirstValidatedMessageBlockInfoHandler(ISessionBasedEssentialsService sessionBasedEssentialsService,
            IValidatedMessageBlockInfoHandler next)
        {
            this.sessionBasedEssentialsService = sessionBasedEssentialsService;
            this.next = next;
        }

        public void Handle(IReadOnlyList<IValidatedMessageBlockInfo> validatedMessageBlockInfos)
        {
            foreach (var block in validatedMessageBlockInfos)
            {
                if (block is ValidatedMessageBlockInfo { Type: MessageBlockType.Config, Payload.Length: >= sizeof(uint) } config)
                {
                    sessionBasedEssentialsService.ProcessConfig(config.DataSource, config.SessionKey,
                        BinaryPrimitives.ReadUInt32LittleEndian(config.Payload));
                }
            }

            next.Handle(validatedMessageBlockInfos);
        }
    }
}
