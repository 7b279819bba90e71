// Starts the game as Unity would, then plays it from commands on standard input, one a line (see README).
using System;

Cenario cenario = Cenario.Montar();
Console.WriteLine(cenario.Estado());
for (string linha; (linha = Console.ReadLine()) != null;)
{
    Console.WriteLine("> " + linha);
    Console.WriteLine(cenario.Executar(linha));
}
