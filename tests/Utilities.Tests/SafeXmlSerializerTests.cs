/*
 * Checks that SafeXmlSerializer round-trips strings that XML text would otherwise alter: mixed
 * line endings, which XML line-end handling folds to "\n", and values made only of spaces. Both
 * paths are covered, the static string-based Serialize/DeserializeXML and the instance
 * stream-based pair, and reading from an XmlReader is refused.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace Utilities.Tests
{
    public class SafeXmlSerializerTests
    {
        public class Note
        {
            public string Text { get; set; }
            public string Blank { get; set; }
        }

        [Fact]
        public void LineBreaksAndWhitespaceOnlyValuesRoundTrip()
        {
            // Text mixes "\r\n" and a bare "\n", and Blank holds only spaces. Each must come back
            // exactly as written.
            var note = new Note { Text = "one\r\ntwo\nthree", Blank = "   " };
            var read = SafeXmlSerializer.DeserializeXML<Note>(SafeXmlSerializer.Serialize(note));
            Assert.Equal(note.Text, read.Text);
            Assert.Equal(note.Blank, read.Blank);

            var serializer = new SafeXmlSerializer(typeof(Note));
            using var stream = new MemoryStream();
            serializer.Serialize(stream, note);
            // The stream is rewound so Deserialize reads from the start of what was just written.
            stream.Position = 0;
            var fromStream = (Note)serializer.Deserialize(stream);
            Assert.Equal(note.Text, fromStream.Text);
            Assert.Equal(note.Blank, fromStream.Blank);
        }

        [Fact]
        public void DeserializeFromAnXmlReaderIsRefused()
        {
            var serializer = new SafeXmlSerializer(typeof(Note));
            using var reader = XmlReader.Create(new StringReader("<Note />"));
            // The XmlReader overload throws NotSupportedException instead of reading.
            Assert.Throws<NotSupportedException>(() => serializer.Deserialize(reader));
        }
    }
}
