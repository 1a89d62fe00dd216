// Plain stand-in for the terminal's record store: serialization of a job's planning blob
// (JSON bytes; geographic lines as [latitude, longitude] pairs).
using System.Text.Json;
using System.Text.Json.Serialization;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.BackEnd;

public static class SerializacaoSimulada
{
    private static readonly JsonSerializerOptions opcoes = new() { Converters = { new ConversorPosicao(), new ConversorLinha(), new ConversorCurvas() } };

    /// <summary>Answers ObterInformacaoSerializada&lt;T&gt; and ObterInformacaoTrabalho&lt;T&gt; on the bus.</summary>
    public static void Responder<T>(Bus bus)
    {
        bus.Registrar<ObterInformacaoSerializada<T>, Result<InformacaoSerializada, AvisosTrabalho>>((m, _) =>
            Task.FromResult(Result<InformacaoSerializada, AvisosTrabalho>.Success(new(JsonSerializer.SerializeToUtf8Bytes(m.Informacao, opcoes)))));
        bus.Registrar<ObterInformacaoTrabalho<T>, Result<T, AvisosTrabalho>>((m, _) => Task.FromResult(Ler<T>(m.Informacao.Data)));
    }

    // Empty or unreadable data answers NaoEncontrado.
    private static Result<T, AvisosTrabalho> Ler<T>(byte[] data)
    {
        try
        {
            if (JsonSerializer.Deserialize<T>(data, opcoes) is { } valor)
                return Result<T, AvisosTrabalho>.Success(valor);
        }
        catch (JsonException)
        {
        }
        return Result<T, AvisosTrabalho>.Failure(AvisosTrabalho.NaoEncontrado);
    }

    private sealed class ConversorPosicao : JsonConverter<Position2D>
    {
        public override Position2D Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var graus = JsonSerializer.Deserialize<double[]>(ref reader, options);
            return graus is [var latitude, var longitude]
                ? new Position2D(new ArcDegree(latitude), new ArcDegree(longitude))
                : throw new JsonException("Posição: esperado [latitude, longitude].");
        }

        public override void Write(Utf8JsonWriter writer, Position2D value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, new[] { value.Latitude.Value, value.Longitude.Value }, options);
    }

    private sealed class ConversorLinha : JsonConverter<GeoPolyLine2D>
    {
        public override GeoPolyLine2D Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => new(JsonSerializer.Deserialize<Position2D[]>(ref reader, options) ?? throw new JsonException("Linha vazia."));

        public override void Write(Utf8JsonWriter writer, GeoPolyLine2D value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, value.Points.ToArray(), options);
    }

    // The constructor takes the curves as IEnumerable while the property is a List, which the
    // serializer cannot bind by itself.
    private sealed class ConversorCurvas : JsonConverter<InformacaoCurvaAB>
    {
        private sealed record Curvas(List<ShapeCurva> Lista, string Nome, bool Fechada);

        public override InformacaoCurvaAB Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => JsonSerializer.Deserialize<Curvas>(ref reader, options) is { } c ? new(c.Lista, c.Nome, c.Fechada) : throw new JsonException("Curvas vazias.");

        public override void Write(Utf8JsonWriter writer, InformacaoCurvaAB value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, new Curvas(value.Curvas, value.Nome, value.Fechada), options);
    }
}
