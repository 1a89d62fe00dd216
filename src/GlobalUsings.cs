// Os ecrãs de configuração usam o Void do framework de apresentação, não System.Void.
global using Void = Solribex.Presentation.View.Void;
