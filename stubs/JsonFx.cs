// Stand-in for JsonFx: the game only writes `using JsonFx.Json;`. A namespace without a type is not
// kept in the built library, so it holds one empty class named after JsonFx's reader.
namespace JsonFx.Json {
	internal class JsonReader {
	}
}
