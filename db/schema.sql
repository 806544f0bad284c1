-- Schema of the delivery notes database, for SQL Server: the tables, the view and the procedure
-- that NotaDeEntrega.DA names. Run it in the application's database.

-- ALPHA2000 is the folders' database; on a server that has it, leave out this batch.
CREATE DATABASE [ALPHA2000]
GO

CREATE TABLE [ALPHA2000].[dbo].[caratula] (
    interno INT NOT NULL PRIMARY KEY,
    cliente NVARCHAR(100)
)
GO

CREATE VIEW V_ClientesSintia AS
    SELECT interno, cliente FROM [ALPHA2000].[dbo].[caratula]
GO

CREATE TABLE REMITO_PROCESOXML (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    descripcion NVARCHAR(100)
)
GO

CREATE TABLE IMPORTADORES (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    nombre NVARCHAR(100)
)
GO

CREATE TABLE Domicilios_PROCESOXML (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    nombre NVARCHAR(100),
    CUIT NVARCHAR(20),
    Condicion_IVA NVARCHAR(50),
    domicilio NVARCHAR(200),
    CP NVARCHAR(10),
    Localidad NVARCHAR(100)
)
GO

CREATE TABLE Transportistas_Remito (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    nombre NVARCHAR(100),
    Razon_social NVARCHAR(100),
    CUIT NVARCHAR(20),
    domicilio NVARCHAR(200)
)
GO

CREATE TABLE NUMERACION_REMITOS (
    NRO_DE_REMITO INT NOT NULL,
    ID_EMPRESA INT NOT NULL
)
GO

CREATE TABLE historicoNotasDeEntrega (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    nro_nota INT,
    despacho NVARCHAR(50),
    cliente NVARCHAR(100),
    documentoDeTransporte NVARCHAR(50),
    CUITimportadorExportador NVARCHAR(20),
    compradorVendedor NVARCHAR(100),
    pesoBrutoBultos NVARCHAR(50),
    CUITransportista NVARCHAR(20),
    mediodetransporte NVARCHAR(50),
    cantidaddebultos NVARCHAR(50),
    nroDeGuia NVARCHAR(50),
    matriculaMedioTransporte NVARCHAR(50),
    inscriptoenIVA NVARCHAR(50),
    nombreCliente NVARCHAR(100),
    cuitCliente NVARCHAR(20),
    condicionIVACliente NVARCHAR(50),
    nombreClienteDomicilio NVARCHAR(100),
    cuitclienteDomicilio NVARCHAR(20),
    condicionIVADomicilio NVARCHAR(50),
    domicilio NVARCHAR(200),
    localidad NVARCHAR(100),
    CP NVARCHAR(10),
    nombreTransportista NVARCHAR(100),
    RazonSocialTransportista NVARCHAR(100),
    domicilioTransportista NVARCHAR(200)
)
GO

CREATE PROCEDURE SP_INSERTAR_FORMULARIO_NE
    @nro_nota INT, @despacho NVARCHAR(50), @cliente NVARCHAR(100), @documentoDeTransporte NVARCHAR(50),
    @CUITimportadorExportador NVARCHAR(20), @compradorVendedor NVARCHAR(100), @pesoBrutoBultos NVARCHAR(50),
    @CUITransportista NVARCHAR(20), @mediodetransporte NVARCHAR(50), @cantidaddebultos NVARCHAR(50),
    @nroDeGuia NVARCHAR(50), @matriculaMedioTransporte NVARCHAR(50), @inscriptoenIVA NVARCHAR(50),
    @nombreCliente NVARCHAR(100), @cuitCliente NVARCHAR(20), @condicionIVACliente NVARCHAR(50),
    @nombreClienteDomicilio NVARCHAR(100), @cuitclienteDomicilio NVARCHAR(20), @condicionIVADomicilio NVARCHAR(50),
    @domicilio NVARCHAR(200), @localidad NVARCHAR(100), @CP NVARCHAR(10),
    @nombreTransportista NVARCHAR(100), @RazonSocialTransportista NVARCHAR(100), @domicilioTransportista NVARCHAR(200)
AS
BEGIN
    INSERT INTO historicoNotasDeEntrega (nro_nota, despacho, cliente, documentoDeTransporte, CUITimportadorExportador,
        compradorVendedor, pesoBrutoBultos, CUITransportista, mediodetransporte, cantidaddebultos, nroDeGuia,
        matriculaMedioTransporte, inscriptoenIVA, nombreCliente, cuitCliente, condicionIVACliente,
        nombreClienteDomicilio, cuitclienteDomicilio, condicionIVADomicilio, domicilio, localidad, CP,
        nombreTransportista, RazonSocialTransportista, domicilioTransportista)
    VALUES (@nro_nota, @despacho, @cliente, @documentoDeTransporte, @CUITimportadorExportador,
        @compradorVendedor, @pesoBrutoBultos, @CUITransportista, @mediodetransporte, @cantidaddebultos, @nroDeGuia,
        @matriculaMedioTransporte, @inscriptoenIVA, @nombreCliente, @cuitCliente, @condicionIVACliente,
        @nombreClienteDomicilio, @cuitclienteDomicilio, @condicionIVADomicilio, @domicilio, @localidad, @CP,
        @nombreTransportista, @RazonSocialTransportista, @domicilioTransportista)
END
GO
