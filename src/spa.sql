create table animal (nrAnimal int not null primary key, nome nvarchar(100), xBov nvarchar(50), sexo int, obs nvarchar(255));
create table lote (cod integer primary key autoincrement, descricao nvarchar(100));
create table evento (cod integer primary key autoincrement, nrAnimal int references animal(nrAnimal), data datetime, lote int references lote(cod), peso float);
