/*
 * Checks how a NotificaInfoRequest serializes through DataContractSerializer when its event ID is
 * null: with a code-system event the write must throw SerializationException, while with a
 * value-set event it must succeed, naming ValueSetEventInfo in the XML and leaving ValueSetID out.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using MinoTia.EVS.CTSEventing;
using Xunit;

namespace MinoTia.EVS.Tests
{
    public class ContractTests
    {
        [Fact]
        public void NullCodeSystemIDFailsAndNullValueSetIDIsLeftOut()
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(NotificaInfoRequest));
            MemoryStream stream = new MemoryStream();

            Assert.Throws<SerializationException>(() => serializer.WriteObject(stream, new NotificaInfoRequest(new CodeSystemEventInfo(OperationType.create, null), DateTime.UtcNow)));

            // A fresh stream keeps any bytes the failed write left behind out of the XML checked
            // below.
            stream = new MemoryStream();
            serializer.WriteObject(stream, new NotificaInfoRequest(new ValueSetIEventInfo(OperationType.create, null), DateTime.UtcNow));
            string xml = Encoding.UTF8.GetString(stream.ToArray());
            Assert.Contains("ValueSetEventInfo", xml);
            Assert.DoesNotContain("ValueSetID", xml);
        }
    }
}
